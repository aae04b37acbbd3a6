// Stand-in for I2 Localization's LocalizationParamsManager (I2.Loc): keeps the parameters of its object's text and writes them into each {[NAME]} of it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public class LocalizationParamsManager : MonoBehaviour
	{
		private readonly Dictionary<string, string> _Params = new Dictionary<string, string>();

		// The text with its {[NAME]} marks, taken from the object's Text (or its term) when it is first localized.
		private string _template;

		/// <summary>Keeps the value of the parameter; with <paramref name="localize"/> the object's Text is written again with every parameter.</summary>
		public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
		{
			_Params[ParamName] = ParamValue;
			if (localize)
			{
				Localize();
			}
		}

		private void Localize()
		{
			Text text = GetComponent<Text>();
			if (text == null)
			{
				return;
			}
			if (_template == null)
			{
				_template = LocalizationManager.GetTranslation(text.text) ?? text.text ?? string.Empty;
			}
			string result = _template;
			foreach (KeyValuePair<string, string> param in _Params)
			{
				result = result.Replace("{[" + param.Key + "]}", param.Value);
			}
			text.text = result;
		}
	}
}
