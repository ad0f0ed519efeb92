/*
 * Three hotkey execution kinds, with None as the default 0.
 */
namespace VisualRadioPlugin.BL.Components.Specific.HotKeyActions
{
	public enum HotKeyExecutionType
	{
		None,
		Source,
		FastAction
	}
}
