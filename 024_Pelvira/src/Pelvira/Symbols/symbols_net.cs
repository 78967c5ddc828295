/*
 * Declares two rich-text contracts. The first builds content paragraph by paragraph, with
 * numeration type and level, tab indents and RTF output. The second is a hosted edit control
 * reached through a window handle, with text, enabled state, key forwarding, a focus query, a
 * callback and a keyword list.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Pelvira.DataServices;
using Pelvira.Geometry;
namespace Pelvira.Symbols
{
	public interface INetRichEdit : IDisposable
	{
		void AddNewParagraph();

		void AddText(string sText);

		void SetNumerationType(NumerationType numType, string sPostfix);

		void SetArabicNumerationType(ArabicNumerationType arabicType);

		string GetRTFContent();

		void SetContent(string sContent);

		void SetParagraphTabIndent(double rTabIndent);

		void SetParagraphTabIndentDefault();

		void IncNumerationLevel();

		void DecNumerationLevel();
	}
	public interface INetTTRichEditControl : IDisposable
	{
		void CreateControl();

		void DestroyControl();

		DialogResult ResizeControl(int x, int y, int width, int height);

		IntPtr GetHandle();

		void SetCallback(McTTRichEditControlCallback pCallback);

		void SetText(string strText);

		string GetText();

		/// <summary>
		/// Booleans cross this interface as one byte in both directions.
		/// </summary>
		void SetEnabled([MarshalAs(UnmanagedType.U1)] bool bEnabled);

		[return: MarshalAs(UnmanagedType.U1)]
		bool GetEnabled();

		void KeyPressed(int keyCode);

		void KeyDown(int keyCode);

		[return: MarshalAs(UnmanagedType.U1)]
		bool IsFocused();

		void FillKeyWords(System.Collections.Generic.List<string> keyWords);
	}
}
