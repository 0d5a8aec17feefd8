// Stand-in for Sirenix Odin Inspector attributes (Sirenix.OdinInspector): editor display hints, no behaviour.
using System;

namespace Sirenix.OdinInspector
{
	public enum TitleAlignments { Left }

	public enum ButtonSizes { Small }

	public enum InfoMessageType { Info }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public abstract class OdinAttribute : Attribute { }

	public class ReadOnlyAttribute : OdinAttribute { }

	public class TitleAttribute : OdinAttribute
	{
		/// <summary>
		/// The arguments are dropped here; Odin's TitleAttribute keeps them in public fields such
		/// as Title and Subtitle.
		/// </summary>
		public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true) { }
	}

	public class FoldoutGroupAttribute : OdinAttribute { public FoldoutGroupAttribute(string groupName) { } }

	public class BoxGroupAttribute : OdinAttribute { public BoxGroupAttribute(string group) { } }

	public class SuffixLabelAttribute : OdinAttribute
	{
		public bool Overlay;
		public SuffixLabelAttribute(string label, bool overlay = false) { Overlay = overlay; }
	}

	public class ShowIfAttribute : OdinAttribute { public ShowIfAttribute(string memberName, bool animate = true) { } }

	public class HideIfAttribute : OdinAttribute { public HideIfAttribute(string memberName, bool animate = true) { } }

	public class DisableIfAttribute : OdinAttribute { public DisableIfAttribute(string memberName) { } }

	public class MinValueAttribute : OdinAttribute { public MinValueAttribute(double minValue) { } }

	public class MaxValueAttribute : OdinAttribute { public MaxValueAttribute(double maxValue) { } }

	public class PropertyRangeAttribute : OdinAttribute { public PropertyRangeAttribute(double min, double max) { } }

	public class LabelTextAttribute : OdinAttribute { public LabelTextAttribute(string text) { } }

	public class ListDrawerSettingsAttribute : OdinAttribute
	{
		public bool Expanded, ShowItemCount, ShowPaging;
	}

	public class ButtonAttribute : OdinAttribute
	{
		public ButtonAttribute() { }
		public ButtonAttribute(string name) { }
		public ButtonAttribute(string name, ButtonSizes buttonSize) { }
	}

	public class InfoBoxAttribute : OdinAttribute { public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info) { } }
}
