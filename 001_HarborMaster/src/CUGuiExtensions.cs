// Extension calls that the game's UGUI dialogs make on Unity's Text and Selectable.
using System.Runtime.CompilerServices;
using UnityEngine.UI;

public static class CUGuiExtensions
{
	/// <summary>
	/// Checked state of buttons used as check boxes, kept per button; a button never set is not
	/// selected.
	/// </summary>
	private static ConditionalWeakTable<Selectable, StrongBox<bool>> s_Selected = new ConditionalWeakTable<Selectable, StrongBox<bool>>();

	/// <summary>
	/// Shows the localised text with the given id.
	/// </summary>
	public static void LocaId(this Text _Text, int _LocaId)
	{
		_Text.text = CDralaviaLocaManager.GetInstance().Get(_LocaId);
	}

	public static void Selected(this Selectable _Button, bool _bSelected)
	{
		s_Selected.GetOrCreateValue(_Button).Value = _bSelected;
	}

	public static bool Selected(this Selectable _Button)
	{
		StrongBox<bool> selected;
		return s_Selected.TryGetValue(_Button, out selected) && selected.Value;
	}

	/// <summary>
	/// Switches the button's look without changing whether it can be pressed: PARAM_0 tints it
	/// with its disabled colour, any other state with its normal colour.
	/// </summary>
	public static void NextState(this Selectable _Button, CStateObjects.EState _eState)
	{
		if (_Button.targetGraphic != null)
		{
			_Button.targetGraphic.color = (_eState == CStateObjects.EState.PARAM_0) ? _Button.colors.disabledColor : _Button.colors.normalColor;
		}
	}
}
