using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using Pelvira.AplicationServices;
using System.Drawing;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DalmeDex
{
    static class Utils
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern bool IsWindowVisible(IntPtr hWnd);

        /// <summary>
        /// Оповестить PropertyChanged об изменении свойства ObservableProperty(Property)
        /// </summary>
        /// <param name="sender">Имя объекта</param>
        /// <param name="propertyExpression">Свойство</param>
        /// <param name="propertyChanged">PropertyChanged</param>
        public static void PropertyChangedNotify<T>(object sender, Expression<Func<T>> propertyExpression, PropertyChangedEventHandler propertyChanged)
        {
            // No subscribers means there is nothing to notify, so the expression is not evaluated.
            if (propertyChanged != null)
            {
                // The lambda body must be a plain property or field access. Any other shape makes
                // this cast throw InvalidCastException.
                MemberExpression member = (MemberExpression)propertyExpression.Body;

                propertyChanged(sender, new PropertyChangedEventArgs(member.Member.Name));
            }
        }


        /// <summary>
        /// Returns false for null, for unparsable text and for "False". Only case-insensitive
        /// "true" with optional surrounding whitespace yields true.
        /// </summary>
        public static bool ConvertStringToBool(String str)
        {
            bool result = false;
            if(str != null)
            {
                Boolean.TryParse(str, out result);
            }
            return result;
        }

        public static byte[] ConvertBitmapToByteArray(Bitmap bitmap)
        {
            var converter = new System.Drawing.ImageConverter();
            return (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
        }

        /// <summary>
        /// Получить видимость вкладки
        /// </summary>
        /// <param name="panelWrapper">Панель</param>
        /// <returns>Видимость вкладки</returns>
        public static bool GetTabVisibility(UserControl panelWrapper)
        {
            bool result = false;
            // A handle is needed before it can be queried. IsHandleCreated prevents reading Handle
            // from forcing a window to be created.
            if (panelWrapper != null && panelWrapper.IsHandleCreated)
            {
                // IsWindowVisible also returns false when an ancestor window is hidden, so an
                // inactive tab reads as invisible.
                result = IsWindowVisible(panelWrapper.Handle);
            }
            return result;
        }

        ///<summary>Получить имя свойства</summary> 
        ///<param name="propertyLambda">лямбда выражение (что-то типа ()=>MyClass.Value</param>
        ///<returns>Имя свойства</returns>
        public static string GetPropertyName<T>(Expression<Func<T>> propertyLambda)
        {
            string name = string.Empty;

            try
            {
                // Returns an empty string rather than throwing for lambdas that are not member
                // accesses, such as method calls or conversions.
                var me = propertyLambda.Body as MemberExpression;
                if (me != null)
                {
                    name = me.Member.Name;
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }

            return name;
        }
        
        ///<summary> реализация аналога binding ет WPF + работа "сразу", самому подписываться и читать не надо. поддерживает изменение связанного свойства через лямбда выражение</summary> 
        ///<param name="targetObject">Свой объект (обычно this)</param>
        ///<param name="targetProperty">Свое свойство (обычно зависимое, тогда обновится интерфейс)</param>
        ///<param name="sourceObject">чужой объект</param>
        ///<param name="sourcePropertyLambda">лямбда выражение (что-то типа ()=>MyClass.Value</param>
        public static void SetBinding<T>(DependencyObject targetObject, DependencyProperty targetProperty, object sourceObject, Expression<Func<T>> sourcePropertyLambda)
        {
            try
            {
                var sourceProperyName = GetPropertyName(sourcePropertyLambda);
                // An unnamed source produces no binding at all, so the target keeps its current
                // value.
                if (!string.IsNullOrEmpty(sourceProperyName))
                {
                    System.Windows.Data.Binding targetBinding = new System.Windows.Data.Binding();
                    targetBinding.Source = sourceObject;
                    targetBinding.Path = new PropertyPath(sourceProperyName);
                    BindingOperations.SetBinding(targetObject, targetProperty, targetBinding);
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        /// <summary>
        /// Проверка коллекции символов, является ли она положительным hex числом без префиксов.
        /// </summary>
        /// <param name="chars"> Коллекция символов.</param>
        /// <returns>
        /// <para>true если коллекция символов является нулём или положительным hex числом.</para>
        /// <para>false если коллекция символов не является нулём или положительным hex числом.</para>
        /// </returns>
        public static bool IsHex(IEnumerable<Char> chars)
        {
            // An empty sequence returns false, because the flag is never set.
            bool isValidHexChars = false;

            foreach (var c in chars)
            {
                // A sign or "0x" prefix fails, since only digit characters and a–f/A–F letters
                // pass.
                isValidHexChars = ((c >= '0' && c <= '9') ||
                                   (c >= 'a' && c <= 'f') ||
                                   (c >= 'A' && c <= 'F'));

                if (!isValidHexChars)
                    break;
            }

            return isValidHexChars;
        }

        /// <summary>
        /// Конвертация строки в указанную кодировку
        /// </summary>
        /// <param name="str">строка</param>
        /// <param name="encoding">кодировка</param>
        /// <returns>Строка в указанной кодировке</returns>
        public static string ConvertString(String str, Encoding encoding)
        {
            string result = null;
            try
            {
                // Encoding.Default depends on the platform. On .NET Framework it is the system
                // ANSI code page, so characters outside it are lost before the conversion.
                Encoding ansiEncoding = Encoding.Default;

                // A null string throws here, and the result stays null.
                byte[] ansiBytes = ansiEncoding.GetBytes(str);
                byte[] convertedBytes = Encoding.Convert(ansiEncoding, encoding, ansiBytes);
                result = encoding.GetString(convertedBytes);
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
            return result;
        }

        /// <summary>
        /// Создание копии объекта
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <returns>Копия объекта</returns>
        public static object CreateObjectCopy(object obj)
        {
            // Returns null both for a null input and for any serialisation failure. The copy
            // covers only the members that JSON serialises.
            object result = null;
            try
            {
                // TypeNameHandling.Auto records the runtime type where it differs from the
                // declared type, so derived objects inside the graph deserialise as their real
                // types.
                var jsonSettings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto
                };

                // Сериализация (http://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_JsonConvert.htm)
                string param_json = JsonConvert.SerializeObject(obj, jsonSettings);

                // Десериализация (http://www.newtonsoft.com/json/help/html/Overload_Newtonsoft_Json_JsonConvert_DeserializeObject.htm)
                result = JsonConvert.DeserializeObject(param_json, obj.GetType(), jsonSettings);
            }
            catch (Exception) { }

            return result;
        }
    }
}
