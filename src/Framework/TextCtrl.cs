using UnityEngine;
using UnityEngine.UI;
using Framework;

namespace Framework
{
	/// <summary>
	/// 文本控制脚本
	/// </summary>
	[AddComponentMenu("Framework/UI/TextCtrl", 100)]
	[RequireComponent(typeof(Text))]
	public class TextCtrl : BaseCtrl
	{
		public Text _t;
		public Text t {
			get {
				if (!_t) {
					_t = GetComponent<Text>();
				}
				return _t;
			}
		}

		public string textId = string.Empty; 	//语言ID
		public bool autoSetText = true;			//是否自动设置，否则需要手动设置
												//文本格式
		private string formatId;
		private object[] args;
		/// <summary>
		/// 设置文本，直接设置文本，不用语言API
		/// </summary>
		/// <param name="s">S.</param>
		public void SetTextRaw(string s) {
			textId = string.Empty;
			t.text = s;
			ResetFormat();
		}
		/// <summary>
		/// 使用语言API设置文本
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void SetText(string id) {
			textId = id;
			// Stores the id first so UpdateText can reapply it after a language change.
			ClassExtention.SetText(t, id);
			ResetFormat();
		}
		/// <summary>
		/// 使用语言API设置文本，id为数字时用这个方法
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void SetText(int id) {
			SetText(id.ToString());
		}
		/// <summary>
		/// 带参数的API设置文本
		/// </summary>
		/// <param name="formatId">Format identifier.</param>
		/// <param name="args">Arguments.</param>
		public void SetTextFormatId(string formatId, params object[] args) {
			this.formatId = formatId;
			this.args = args;
			// The format string is looked up by id each call, so calling again with the same args
			// after a language switch gives translated text.
			t.text = string.Format(Common.String(formatId), args);
		}
		/// <summary>
		/// 带参数的API设置文本，id为数字时用这个方法
		/// </summary>
		/// <param name="formatId">Format identifier.</param>
		/// <param name="args">Arguments.</param>
		public void SetTextFormatId(int formatId, params object[] args) {
			SetTextFormatId(formatId.ToString(), args);
		}

		/// <summary>
		/// 在已经设置过ID的基础上进行格式化
		/// </summary>
		/// <param name="args">Arguments.</param>
		public void SetTextFormat(params object[] args) {
			// Formats with the current textId; with an empty textId the lookup key is empty.
			SetTextFormatId(textId, args);
		}

		public void UpdateText() {
			// A stored format id takes priority; raw or plain-id text clears it through
			// ResetFormat, and raw text (no textId) is left as it is.
			if (formatId != null) {
				SetTextFormatId(formatId, args);
			} else if (textId.Length > 0) {
				SetText(textId);
			}
		}

		protected override void Init() {
			base.Init();
			if (!_t) {
				_t = GetComponent<Text>();
			}
		}
		protected override void Active() {
			base.Active();
			// Text set through SetTextRaw clears textId, so it is never overwritten on activation.
			if (autoSetText && textId.Length > 0)
				SetText(textId);
		}

		protected override void OnChangeLanguage(object[] args) {
			UpdateText();
		}

		private void ResetFormat() {
			formatId = null;
			args = null;
		}

	}
}
