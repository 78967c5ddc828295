namespace Renlelia.GUI.Controls
{
    /// <summary>
    /// Measures the string.
    /// </summary>
    /// <param name="str">The string.</param>
    /// <param name="font">The font.</param>
    /// <returns></returns>
    public delegate System.Drawing.SizeF MeasureDelegate(string str, System.Drawing.Font font);


    /// <summary>
    /// 레이아웃 화면에서 frame, inner line을 선택할 때 쓰이는 이벤트 핸들러
    /// </summary>
    public delegate void PrintElementClickEventHandler (object sender, EventArgs<Renlelia.RichEdit.PrintElement> element);

}
