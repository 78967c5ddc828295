using System;
using System.ComponentModel;
using LorreVan;

namespace Pelvira.Architecture.Ifc.Tools
{
	#region class SpecifiedFileIfcModelProvider

	/// <summary>
	/// Функциональный объект, созадющий/обновляющий Ifc-модель.
	/// </summary>
	internal class SpecifiedFileIfcModelProvider : IIfcModelProvider
	{
		#region private fields

		private readonly string _ifcFileName;

		#endregion

		#region ctor&dtor

		/// <summary>
		/// Создает экземпляр класса SpecifiedFileIfcModelProvider
		/// </summary>
		public SpecifiedFileIfcModelProvider(string ifcFileName)
		{
			_ifcFileName = ifcFileName;
		}
		#endregion

		#region public methods

		/// <summary>
		/// Добавляет (если не содержится) и возвращает модель, специфицированную в конструкторе.
		/// </summary>
		/// <returns>созданный/обновленную модель</returns>
		public Model GetModel()
		{
			// Stays null on any failure, so callers get either an opened model or null, never a
			// half-opened one.
			Model model = null;
			try
			{
				model = new EmptyIfcModelProvider().GetModel();
				// Subscribed before opening so progress raised while the file is read is forwarded
				// to this provider's own subscribers.
				model.ProgressChanged += model_ProgressChanged;
				// A false return means the file was not opened; the model is disposed rather than
				// handed out empty.
				if (!model.OpenIfcFile(_ifcFileName))
				{
					model.Dispose();
					model = null;
				}
			}
			catch (Exception)
			{
				if (model != null)
				{
					model.Dispose();
					model = null;
				}
			}
			finally
			{
				// The handler is detached from a returned model so later progress on it no longer
				// reaches this provider.
				if (model != null)
				{
					model.ProgressChanged -= model_ProgressChanged;
				}
			}

			return model;
		}
		#endregion

		#region private methods
		/// <summary>
		/// Перевызов наших событий
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void model_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			OnProgressChanged(e);
		}
		#endregion

		#region событие ProgressChanged
		#region EventHandler<ProgressChangedEventArgs> ProgressChanged;

		/// <summary>
		/// Событие, генерируемое во время импорта в несоклько потоков. 
		/// Содержащее информацию о ходе процесса.
		/// </summary>        
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		#endregion

		#region void OnProgressChanged(ProgressChangedEventArgs e);

		/// <summary>
		/// Вызывает событие ProgressChanged.
		/// </summary>        
		/// <param name="e">Содержащее информацию о ходе процесса.</param>
		protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
		{
			// Copied to a local so a subscriber removed on another thread between the check and
			// the call cannot cause a null invocation.
			var handler = ProgressChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion
		#endregion
	}

	#endregion

	#region class SpecifiedIfcModelProvider

	/// <summary>
	/// Функциональный объект, созадющий/обновляющий Ifc-модель.
	/// </summary>
	internal class SpecifiedIfcModelProvider : IIfcModelProvider
	{
		#region private fields

		/// <summary>
		/// Returned as is on every call; this provider never creates, opens or disposes the model.
		/// </summary>
		private readonly Model _model;

		#endregion

		#region ctor&dtor

		/// <summary>
		/// Создает экземпляр класса SpecifiedIfcModelProvider
		/// (только свойство _model)
		/// </summary>
		public SpecifiedIfcModelProvider(Model model)
		{
			_model = model;
		}

		#endregion

		#region public methods

		/// <summary>
		/// Возвращает модель, специфицированную в конструкторе.
		/// </summary>
		/// <returns>созданный/обновленную модель</returns>
		public Model GetModel()
		{
			return _model;
		}
		#endregion
		
		#region событие ProgressChanged
		#region EventHandler<ProgressChangedEventArgs> ProgressChanged;

		/// <summary>
		/// Событие, генерируемое во время импорта в несоклько потоков. 
		/// Содержащее информацию о ходе процесса.
		/// </summary>
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
		#endregion

		#endregion
	}

	#endregion

}
