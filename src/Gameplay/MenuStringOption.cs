/*
 * A menu option that picks one string from a fixed array, with an index range from 0 to the
 * array's last index. The constructor clamps the starting index into that range.
 */
using System;
using Sor2NewEra.Menu;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Sor2NewEra.Gameplay
{
	public class MenuStringOption : MenuOption
	{
		public string[] options;

		public override int MaxOption
		{
			get
			{
				// A null or empty array still reports 0 as the maximum, so option stays at 0 and
				// OptionStringValue gives null.
				if (options == null || options.Length == 0)
				{
					return 0;
				}
				return options.Length - 1;
			}
		}

		public override string GetValue(int index)
		{
			if (index < 0 || options == null || index >= options.Length)
			{
				return null;
			}

			return options[index];
		}


		public string OptionStringValue => GetValue(option);

		public MenuStringOption(string name, string[] options, Func<int, bool, bool> enterAction = null, Action<int, bool> changedAction = null, int selectedOption = 0) : base(name, enterAction, changedAction, selectedOption)
		{
			this.options = options;
			
			if (option < 0)
			{
				option = 0;
			}
			if (option > MaxOption)
			{
				option = MaxOption;
			}
		}
	}
}
