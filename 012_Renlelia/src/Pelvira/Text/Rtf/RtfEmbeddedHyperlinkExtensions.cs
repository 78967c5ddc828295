using System;
using Pelvira.Text;
using System.Diagnostics;

namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Класс, содержащий методы расширения для класса <see cref="RtfEmbeddedHyperlink"/>
    /// </summary>
    public static class RtfEmbeddedHyperlinkExtensions
    {
        /// <summary>
        /// Диалоговое окно редактирования встроенной гиперссылки <see cref="RtfEmbeddedHyperlink"/>.
        /// </summary>
        /// <remarks>
        /// Для установки данного свойства необходимо создать класс с реализацией интерфейса
        /// <see cref="RtfEmbeddedHyperlinkExtensions.IHyperlinkEditDialog"/>.
        /// Если свойство не задавалось, будет использовано диалоговое окно по умолчанию в библиотеке Mapiforms.
        /// </remarks>
        public static Type HyperlinkEditDialogType { get; set; }

        /// <summary>
        /// Returns null when no dialog can be created; the callers read that as a cancel.
        /// </summary>
        private static IHyperlinkEditDialog GetHyperlinkEditDialog()
        {
            // A type that is not set, or does not implement the interface, falls back to the
            // default form loaded by assembly name.
            if (HyperlinkEditDialogType == null || !typeof(IHyperlinkEditDialog).IsAssignableFrom(HyperlinkEditDialogType))
            {
                string assemblyFileName = "mapiforms";
                string objectName = "Pelvira.WinForms.Forms.HyperlinkForm";
                try
                {
                    // CreateInstance(assembly, type) returns an ObjectHandle, so Unwrap is needed
                    // to get the instance.
                    return System.Activator.CreateInstance(assemblyFileName, objectName).Unwrap() as IHyperlinkEditDialog;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                try
                {                    
					// The custom type needs a public parameterless constructor; otherwise the
					// catch returns null.
					return Activator.CreateInstance(HyperlinkEditDialogType) as IHyperlinkEditDialog;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Диалоговое окно редактирования встроенной гиперссылки <see cref="RtfEmbeddedHyperlink"/>.
        /// </summary> 
        public static RtfEmbeddedHyperlink CreateHyperlink(IntPtr hWndOwner)
        {
            var linkEdit = GetHyperlinkEditDialog();

            // The dialog starts empty here, unlike Edit, which fills it first.
            if (linkEdit != null && linkEdit.EditHyperlink(hWndOwner))
            {
                return new RtfEmbeddedHyperlink()
                {
                    Address = linkEdit.LinkAddress,
                    Value = linkEdit.LinkValue
                };
            }

            return null;
        }

        /// <summary>
        /// Редактирование встроенной гиперссылки <see cref="RtfEmbeddedHyperlink"/>.
        /// </summary>
        public static bool Edit(this RtfEmbeddedHyperlink embeddedHyperlink, IntPtr hWndOwner)
        {
            if (embeddedHyperlink == null)
                return false;

            var linkEdit = GetHyperlinkEditDialog();

            if (linkEdit != null)
            {
                // The dialog is filled before it is shown so that it opens with the current
                // values.
                linkEdit.LinkAddress = embeddedHyperlink.Address;
                linkEdit.LinkValue = embeddedHyperlink.Value;

                if (linkEdit.EditHyperlink(hWndOwner))
                {
                    // The link is changed only when the dialog is confirmed; on cancel it stays as
                    // it was.
                    embeddedHyperlink.Address = linkEdit.LinkAddress;
                    embeddedHyperlink.Value = linkEdit.LinkValue;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Запускает приложение (поисковую систему) по адресу <see cref="RtfEmbeddedHyperlink.Address"/>
        /// </summary> 
        public static void GoTo(this RtfEmbeddedHyperlink embeddedHyperlink)
        {
            try
            {
                Uri uri;
                // Relative or unparsable addresses, and schemes such as file:, are ignored without
                // any message.
                if (!Uri.TryCreate(embeddedHyperlink.Address, UriKind.Absolute, out uri) || !IsBrowsableScheme(uri))
                    return;

                // The shell opens the URI in the associated handler, e.g. the browser or the mail
                // client.
                Process.Start(uri.AbsoluteUri);
            }
            catch
            {
                return;
            }
        }

        private static bool IsBrowsableScheme(Uri uri)
        {
            return uri.Scheme == Uri.UriSchemeHttp
                || uri.Scheme == Uri.UriSchemeHttps
                || uri.Scheme == Uri.UriSchemeFtp
                || uri.Scheme == Uri.UriSchemeMailto;
        }

        /// <summary>
        /// Интерфейс диалогового окна для редактирования встроенного объекта <see cref="RtfEmbeddedHyperlink"/>.
        /// </summary>
        /// <example>
        /// Например, диалоговое окно <code>Pelvira.WinForms.Forms.HyperlinkForm</code> библиотеки Mapiforms.
        /// </example>
        public interface IHyperlinkEditDialog
        {
            /// <summary>
            /// Отображаемое значение <see cref="RtfEmbeddedHyperlink.Value"/>.
            /// </summary>
            string LinkValue { get; set; }

            /// <summary>
            /// Значение <see cref="RtfEmbeddedHyperlink.Address"/>
            /// </summary>
            string LinkAddress { get; set; }

            /// <summary>
            /// Returns true when the user confirms; only then are LinkValue and LinkAddress read
            /// back.
            /// </summary>
            bool EditHyperlink(IntPtr hWndOwner);
        }
    }
}
