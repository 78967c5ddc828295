/*
 * Managed types around native test ids and modules, plus event arguments for reporting on tests
 * and test collections. TestModule pairs a native module handle with its name, and TestID owns a
 * 32-byte native id that it builds in its constructors and releases on Dispose. The event argument
 * classes carry counts, ids, success flags and source locations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace Pelvira.Test
{
	internal class TestModule
	{
		internal unsafe TestModule(HINSTANCE__* handle, string name)
		{
			this.m_handle = handle;
			this.m_name = name;
		}
		public string Name
		{
			get
			{
				return this.m_name;
			}
		}

		internal unsafe HINSTANCE__* GetHandle()
		{
			return this.m_handle;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe override bool Equals(object obj)
		{
			// Two modules are equal when their handles match; names are not compared.
			TestModule test = obj as TestModule;
			return test != null && this.m_handle == test.m_handle;
		}

		private unsafe HINSTANCE__* m_handle;
		private string m_name;
	}
	/// <summary>
	/// Exposes the list field itself, so callers change the same list rather than a copy.
	/// </summary>
	internal class TestModules
	{
		public List<TestModule> Modules
		{
			get
			{
				return this.m_modules;
			}
		}

		private List<TestModule> m_modules;
	}

	internal unsafe class TestID : IDisposable
	{
		public unsafe TestID(McTesting.TestID* arg)
		{
			// Allocates 32 bytes natively and lets slu build the id in place from arg; if slu
			// throws, the finally block frees the memory, and a failed allocation leaves m_id
			// null.
			McTesting.TestID* ptr = (McTesting.TestID*)global::Module1.@new(32UL);
			bool flag = false;
			McTesting.TestID* result;
			try
			{
				if (ptr != null)
				{
					result = global::Module1.slu(ptr, arg);
				}
				else
				{
					result = null;
				}
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					global::Module1.delete((void*)ptr);
				}
			}
			this.m_id = result;
		}

		public unsafe TestID()
		{
			// Same steps as the constructor above, with slu given no source id.
			McTesting.TestID* ptr = (McTesting.TestID*)global::Module1.@new(32UL);
			bool flag = false;
			McTesting.TestID* result;
			try
			{
				if (ptr != null)
				{
					result = global::Module1.slu(ptr);
				}
				else
				{
					result = null;
				}
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					global::Module1.delete((void*)ptr);
				}
			}
			this.m_id = result;
		}
		public unsafe string Category
		{
			get
			{
				// Treats m_id as a McsStringW pointer, passes it to uge and turns the native
				// string that comes back into a managed string.
				return global::Module1.PtrToString(global::Module1.uge((global::McsStringW*)this.m_id));
			}
		}

		/// <summary>
		/// Both paths end in ReleaseId, the true one through DisposeCore.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.DisposeCore();
			}
			else
			{
				this.ReleaseId();
			}
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Passes 1 to the native release for a non-null id. m_id is then cleared, so a second
		/// Dispose does nothing.
		/// </summary>
		private unsafe void ReleaseId()
		{
			McTesting.TestID* ptr = this.m_id;
			if (ptr != null)
			{
				global::Module1.som(ptr, 1u);
				this.m_id = null;
			}
		}

		private void DisposeCore()
		{
			this.ReleaseId();
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe override bool Equals(object obj)
		{
			TestID test = obj as TestID;
			// TestID defines no == operator, so this is a reference check; null or any non-TestID
			// object gives false.
			if (null == test)
			{
				return false;
			}
			// The native ids are compared by smi, not the managed wrappers.
			return global::Module1.smi(this.m_id, test.m_id);
		}

		private unsafe McTesting.TestID* m_id;
	}
	internal class TestsAboutToRunEventArgs : EventArgs
	{
		public TestsAboutToRunEventArgs(int TestsCount)
		{
			this.TestsCount = TestsCount;
		}

		public int TestsCount;
	}
	internal class TestEventArgs : EventArgs
	{
		public TestEventArgs(TestID id)
		{
			this.ID = id;
		}

		public TestID ID;
	}
	internal class TestCompletedEventArgs : TestEventArgs
	{
		public TestCompletedEventArgs(TestID id, [MarshalAs(UnmanagedType.U1)] bool bSucceeded, [MarshalAs(UnmanagedType.U1)] bool bMustSucceed)
			: base(id)
		{
			this.Succeeded = bSucceeded;
			this.MustSucceed = bMustSucceed;
		}

		public bool Succeeded;

		public bool MustSucceed;
	}
	internal class TestExceptionEventArgs : TestEventArgs
	{
		public TestExceptionEventArgs(TestID id, [MarshalAs(UnmanagedType.U1)] bool bPreparing)
			: base(id)
		{
			this.Preparing = bPreparing;
		}

		public bool Preparing;
	}
	internal class TestCollectionEventArgs : EventArgs
	{
		/// <summary>
		/// Name and source location of a test collection; Line is stored as given without checks.
		/// </summary>
		public TestCollectionEventArgs(string name, string file, int line)
		{
			this.Name = name;
			this.Filename = file;
			this.Line = line;
		}

		public string Name;

		public string Filename;

		public int Line;
	}
	internal class TestCollectionExceptionEventArgs : TestCollectionEventArgs
	{
		public TestCollectionExceptionEventArgs(string name, string file, int line, [MarshalAs(UnmanagedType.U1)] bool bPrepare)
			: base(name, file, line)
		{
			this.Preparing = bPrepare;
		}

		public bool Preparing;
	}
	internal class TestCollectionRegisteredEventArgs : TestCollectionEventArgs
	{
		public TestCollectionRegisteredEventArgs(string name, string file, int line, int iTestsCount)
			: base(name, file, line)
		{
			this.TestsCount = iTestsCount;
		}
		public int TestsCount;
	}
}
