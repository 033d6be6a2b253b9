/*
 * A menu option whose value is any integer in a range and whose display text is that number. The
 * constructor clamps the starting selection into the range.
 */
using System;
using Sor2NewEra.Menu;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Sor2NewEra.Gameplay
{
	public class MenuNumberOption : MenuOption
	{
		public int minValue;
		public int maxValue;

		public override int MinOption => minValue;
		public override int MaxOption => maxValue;

		public override string GetValue(int index)
		{
			return index.ToString();
		}

		public MenuNumberOption(string name, int minValue, int maxValue, Func<int, bool, bool> enterAction = null, Action<int, bool> changedAction = null, int selectedOption = 0) : base(name, enterAction, changedAction, selectedOption)
		{
			this.minValue = minValue;
			this.maxValue = maxValue;
			
			// With min 1, max 8 and a selection of 0, option becomes 1.
			if (selectedOption < minValue)
			{
				this.option = minValue;
			}

			if (selectedOption > maxValue)
			{
				this.option = maxValue;
			}
		}
	}
}
