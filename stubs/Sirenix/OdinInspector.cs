// Stand-in for Odin Inspector (Sirenix.OdinInspector): the inspector attributes that the game puts on its fields, as empty attributes.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
	public enum ButtonSizes
	{
		Medium
	}

	public enum InfoMessageType
	{
		Info,
		Error
	}

	public enum InlineEditorModes
	{
		FullEditor
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class FoldoutGroupAttribute : Attribute
	{
		public FoldoutGroupAttribute(string groupName, int order = 0)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class LabelTextAttribute : Attribute
	{
		public LabelTextAttribute(string text)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class RequiredAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ShowIfAttribute : Attribute
	{
		public ShowIfAttribute(string condition, bool animate = true)
		{
		}
		public ShowIfAttribute(string condition, object optionalValue, bool animate = true)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class HideIfAttribute : Attribute
	{
		public HideIfAttribute(string condition, bool animate = true)
		{
		}
		public HideIfAttribute(string condition, object optionalValue, bool animate = true)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SuffixLabelAttribute : Attribute
	{
		public SuffixLabelAttribute(string label, bool overlay = false)
		{
		}
		public bool Overlay { get; set; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class MinValueAttribute : Attribute
	{
		public MinValueAttribute(double minValue)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ToggleLeftAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class AssetsOnlyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SceneObjectsOnlyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class TypeInfoBoxAttribute : Attribute
	{
		public TypeInfoBoxAttribute(string message)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class InfoBoxAttribute : Attribute
	{
		public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ReadOnlyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class EnumToggleButtonsAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class TitleAttribute : Attribute
	{
		public TitleAttribute(string title, bool horizontalLine = true)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class MinMaxSliderAttribute : Attribute
	{
		public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class InlineButtonAttribute : Attribute
	{
		public InlineButtonAttribute(string action, string label = null)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class IndentAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class OnValueChangedAttribute : Attribute
	{
		public OnValueChangedAttribute(string action)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class FolderPathAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ButtonAttribute : Attribute
	{
		public ButtonAttribute(string name, ButtonSizes buttonSize)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ButtonGroupAttribute : Attribute
	{
		public ButtonGroupAttribute(string group, int order = 0)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class AssetListAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ValueDropdownAttribute : Attribute
	{
		public ValueDropdownAttribute(string memberName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ValidateInputAttribute : Attribute
	{
		public ValidateInputAttribute(string condition, string defaultMessage = null, InfoMessageType messageType = InfoMessageType.Error)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class TableListAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ShowInInspectorAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class PropertySpaceAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class PropertyOrderAttribute : Attribute
	{
		public PropertyOrderAttribute(float order)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class InlineEditorAttribute : Attribute
	{
		public InlineEditorAttribute(InlineEditorModes inlineEditorMode)
		{
		}
	}

	/// <summary>The choices of a ValueDropdown: a text and a value each.</summary>
	public class ValueDropdownList<T> : List<ValueDropdownItem<T>>
	{
		public void Add(string text, T value)
		{
			Add(new ValueDropdownItem<T>(text, value));
		}
	}

	public struct ValueDropdownItem<T>
	{
		public string Text;
		public T Value;

		public ValueDropdownItem(string text, T value)
		{
			Text = text;
			Value = value;
		}
	}
}
