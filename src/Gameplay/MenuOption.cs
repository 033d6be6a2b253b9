/*
 * Base menu entry holding a name, the selected index and optional callbacks for entering and
 * changing it. By default its range is 0 to 0 and GetValue gives null, and subclasses override
 * these.
 */
using System;
using Sor2NewEra.Menu;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Sor2NewEra.Gameplay
{
	public class MenuOption
	{
		public string optionName;
		public int option;
		public Func<int, bool, bool> onOptionEnterAction;
		public Action<int, bool> onOptionChangedAction;

		public virtual int MinOption => 0;
		public virtual int MaxOption => 0;
		public virtual string GetValue(int index)
		{
			return null;
		}

		public MenuOption(string name, Func<int, bool, bool> enterAction = null, Action<int, bool> changedAction = null, int selectedOption = 0)
		{
			option = selectedOption;
			optionName = name;
			onOptionEnterAction = enterAction;
			onOptionChangedAction = changedAction;
		}
	}
}
