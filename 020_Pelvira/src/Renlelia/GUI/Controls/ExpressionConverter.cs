/*
 * Lets a WPF binding convert values with a JavaScript expression given as the converter parameter.
 * The expression is wrapped as the body of converter(forward, value, targetType) and compiled with
 * NiL.JS. The compiled function is cached until the parameter text changes. Convert calls it with
 * forward true and ConvertBack with false.
 */
using System;
using System.Windows.Data;
using NiL.JS;
using NiL.JS.Core.TypeProxing;
using NiL.JS.Core;
using NiL.JS.BaseLibrary;

namespace Renlelia.GUI.Controls
{
    public class ExpressionConverter : IValueConverter
    {
        NiL.JS.BaseLibrary.Function function = null;
        string code = null;
        void createFunction(string code)
        {
            // Reusing the function for unchanged text avoids recompiling the script on every
            // conversion.
            if (this.code == code)
                return;
            this.code = code;
                function = new Script(
@"function converter(forward, value, targetType){
return " + code + @"
}").Context.GetVariable("converter").Value as NiL.JS.BaseLibrary.Function;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no parameter, the expression is a string literal, so the binding shows that
            // text.
            createFunction((parameter ?? "'<Parameter needed>'").ToString());
    
            return function.Invoke(new Arguments() { true, TypeProxy.Proxy(value), new JSObject(targetType) }).Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            createFunction((parameter ?? "'<Parameter needed>'").ToString());

            return function.Invoke(new Arguments() { false, TypeProxy.Proxy(value), new JSObject(targetType) }).Value;
        }

    }
}
