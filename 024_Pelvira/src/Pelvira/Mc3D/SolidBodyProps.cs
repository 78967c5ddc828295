/*
 * Exposes a named dynamic property whose reported value type is always System.Double, holding a
 * kernel body-constructor pointer; Dispose, called explicitly or not, ends in Release either way.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Представляет класс, реализующий динамическое свойство
	/// в виде числа с плавающей точкой (double).
	/// </summary>
	/// <seealso cref="Pelvira.McDynamicProperty"/>
	internal partial class SolidBodyProp : McDynamicProperty, IDisposable
	{
		string mStrName;
		private unsafe IMc3dBodyConstructor *mpBC;

		public override string Name
		{
			get { return mStrName; }
		}

		public override Type PropertyType
		{
			// The type is fixed whatever the stored name is, so every instance reports a double.
			get { return typeof(System.Double); }
		}

		private void Destroy()
		{
			Release();
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Destroy();
			}
			else
			{
				Release();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			// Runs after Release, so the runtime does not finalize an object that has already been
			// disposed.
			GC.SuppressFinalize(this);
		}
	}
}
