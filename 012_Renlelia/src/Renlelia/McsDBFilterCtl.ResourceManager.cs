namespace Renlelia {
	using Renlelia.GUI.Controls.McsPropertyGrid.Base;
	using Renlelia.McsDbFilterCtr;
	using Renlelia.Settings;
	using Pelvira;
	using Pelvira.AplicationServices;
	using Pelvira.ComponentModel;
	using Pelvira.DataServices;
	using Pelvira.Projects;
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Globalization;
	using System.Reflection.Emit;
	using System.Text;
	using System.Windows.Forms;

	public partial class McsDBFilterCtl : UserControl, INetDbCtl {

		/// <summary>
		/// Set from _allTechnics on every Load. It is static, so the last loaded instance sets the
		/// value for all instances.
		/// </summary>
		static private bool _hideParentOfParentWndWhenMeasure = true;

		/// <summary>
		/// Класс для компиляции ресурсов при смене культуры.
		/// </summary>
		class McCompResMan : ComponentResourceManager {

			/// <summary> Культура </summary>
			CultureInfo Culture {
				get {
					return McContext.GetCulture();
				}
			}

			/// <summary>
			/// Конструктор.
			/// </summary>
			/// <param name="t">Тип.</param>
			public McCompResMan(Type t)
				: base(t) {
			}

			/// <summary>
			/// Возвращает объект.
			/// </summary>
			/// <param name="name">Имя.</param>
			/// <returns>Объект.</returns>
			public override object GetObject(string name) {
				// Looks the resource up for the host's current culture first. If that throws, it
				// falls back to the culture of the calling thread.
				try {
					return base.GetObject(name, Culture);
				} catch {
				}
				return base.GetObject(name);
			}

			/// <summary>
			/// Возвращает поток.
			/// </summary>
			/// <param name="name">Имя.</param>
			/// <returns>Поток.</returns>
			new public System.IO.UnmanagedMemoryStream GetStream(string name) {
				// Same culture-first, then default fallback as GetObject. Exceptions from the
				// culture lookup are swallowed.
				try {
					return base.GetStream(name, Culture);
				} catch {
				}
				return base.GetStream(name);
			}

			/// <summary>
			/// Возвращает строку.
			/// </summary>
			/// <param name="name">Имя.</param>
			/// <returns>Строка.</returns>
			public override string GetString(string name) {
				// Same fallback order: first the host culture, then the default lookup.
				try {
					return base.GetString(name, Culture);
				} catch {
				}
				return base.GetString(name);
			}

			/// <summary>
			/// Применяет ресурсы.
			/// </summary>
			/// <param name="value">Объект.</param>
			/// <param name="objectName">Наименование объекта.</param>
			/// <param name="culture">Культура.</param>
			public override void ApplyResources(System.Object value, string objectName, CultureInfo culture) {
				// The culture argument is ignored; the host culture always wins. If applying it
				// fails, the invariant culture is tried, and any error after that is swallowed,
				// leaving the control unchanged.
				try {
					base.ApplyResources(value, objectName, Culture);
				} catch {
					try {
						base.ApplyResources(value, objectName, CultureInfo.InvariantCulture);
					} catch {
					}
				}
			}
		}

	}

}
