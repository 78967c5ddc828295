using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Reflection;

namespace Pelvira
{
    /// <summary>
    ///   <newpara>
    ///     Класс <c>McObject</c> реализует функциональность,
    ///     необходимую для поддержки совместной работы с модулями на неуправляемом языке.
    ///   </newpara>
    /// </summary>
    [Serializable()]
    [Guid("00000001-0001-AAAA-AAAA-050B00000000")]
    public partial class McObject : MarshalByRefObject, IDisposable, IMcSerializable, IMcStreamSerializable
    {
        /// <summary>
        /// Parameter signature that a static CastFrom(IntPtr) factory must have for Cast to find
        /// it.
        /// </summary>
        internal static Type[] castTypes = new Type[1] { typeof(System.IntPtr) };
        /// <summary>
        /// Sets how the wrapper treats the native reference count: no add-ref or release, add-ref
        /// and release, or add-ref and release without setting the object.
        /// </summary>
        internal enum RefCountMode
        {
            NoAddref_NoRelease,
            AddRef_n_Release,
            DontSetObj_Addref_n_Release,
            IsolateObject
        }
        [NonSerialized]
        internal unsafe IMcObject* m_pPtr;
        [NonSerialized]
        internal RefCountMode m_eAddRefMode;
        [NonSerialized]
        internal uint m_dwOwnerThreadId;



        public virtual unsafe T Cast<T>([MarshalAs(UnmanagedType.U1)] bool _throw) where T : McObject
        {
            // A managed type check comes first; a native cast is attempted only when this instance
            // is not already a T.
            if (typeof(T).IsAssignableFrom(GetType())) return this as T;

            // Falls back to the target type's static CastFrom factory on the same native pointer.
            McObject ret = Cast(typeof(T), (IntPtr)m_pPtr);
            if (ret == null && _throw)
                throw new InvalidCastException("Can not convert " + GetType() + " to " + typeof(T));

            // Without the throw flag a failed cast yields null.
            return ret as T;
        }

        public virtual T Cast<T> () where T: McObject {
            return Cast<T>(false);
        }

        /// <summary>
        /// Looks up a static CastFrom(IntPtr) on the type by reflection. Returns null when there is
        /// no such method, when it throws, or when it produces a wrapper with a null native
        /// pointer. Every exception is swallowed here.
        /// </summary>
        internal static unsafe McObject Cast(Type t, IntPtr nativeObjPtr)
        {
            MethodInfo m = null;
            McObject rv = null;
            Object[] p = new Object[1] { nativeObjPtr };
            try
            {
                m = t.GetMethod("CastFrom",
                                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static,
                                null,
                                castTypes,
                                null);

                if (m == null)
                    return null;
                
                rv = (McObject)m.Invoke(null, p);
                if (rv != null && rv.m_pPtr != null)
                    return rv;
            }
            catch(Exception) {
            
            }

            return null;
        }

        internal virtual unsafe IMcObject* GetIntPtr()
        {
            return m_pPtr;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public virtual void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bFromDispose)
        {
            return;
        }

        /// <summary>
        /// A null pointer in add-ref-and-release mode is the empty state that derived wrappers fill
        /// in later.
        /// </summary>
        protected unsafe McObject()
        {
            m_pPtr = null;
            m_eAddRefMode = RefCountMode.AddRef_n_Release;
        }

        

        // Создание объекта (с самого начала объект будет пуст)
        internal unsafe McObject(double r)
        {
            // Runs pending native releases of collected wrappers before this object is created.
            Module1.mcReleaseGCVictims();

            // Records the creating thread as the owner of the native object.
            m_dwOwnerThreadId = Module1.GetCurrentThreadId();

            m_pPtr = null;

            // New objects start empty and in add-ref-and-release mode.
            m_eAddRefMode = RefCountMode.AddRef_n_Release;
            GC.KeepAlive(this);

        }



        /// <summary>
        /// Создаёт редактируемый объект по его GUID'у. GUID должен соответствовать
        /// классу, производному от Pelvira::McObject.
        /// </summary>
        public static McObject Create(Guid implId)
        {
            return Pelvira.DatabaseServices.McObjectManager.Create(implId);
        }


        #region _IDisposable_

        private void _releaseObj()
        {
            _finalizeObj();
        }

        /// <summary>
        /// Lets go of the native object: the wrapper forgets its pointer and cached interfaces; the
        /// engine keeps the object as long as its drawing (or its container) holds it: the engine's
        /// own object, which McObjectManager.GetObject hands out, stays whole when a command disposes it.
        /// </summary>
        private unsafe void _finalizeObj()
        {
            Pelvira.Engine.DrawingObject held = Pelvira.Engine.EngineObject.FromNative(m_pPtr) as Pelvira.Engine.DrawingObject;
            if (held != null && held.Managed == this && (held.Drawing != null || Pelvira.Engine.Database.IsContained(held)))
                return;
            mcs_reset(true);
            m_pPtr = null;
        }

        ~McObject()
        {
            Dispose(false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Equals(object obj1, object obj2)
        {
            // Two nulls or the same reference count as equal; one null and one non-null do not.
            if (obj1 == obj2)
                return true;

            if (obj1 != null && obj2 != null)
                return obj1.Equals(obj2);

            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe override bool Equals(object obj)
        {
            // Equality means the same native pointer, so two different wrappers around one native
            // object are equal.
            if (obj != null && typeof(McObject).IsAssignableFrom(obj.GetType()))
                return (m_pPtr == ((McObject)obj).m_pPtr);

            return false;
        }

        public unsafe override int GetHashCode()
        {
            // The hash is the native pointer truncated to int, which agrees with Equals.
            return (int)m_pPtr;
        }
        #endregion

        #region _ISerializable_

        public virtual hresult OnMcSerialization(McSerializationInfo info)
        {
            return hresult.e_NotImplemented;
        }

        public virtual hresult OnMcDeserialization(McSerializationInfo info)
        {
            return hresult.e_NotImplemented;
        }
        #endregion

        #region IMcStreamSerializable
        // IMcStreamSerializable
        public virtual hresult write(McStream stream)
        {
            return hresult.e_NotImplemented;
        }

        public virtual hresult read(McStream stream)
        {
            return hresult.e_NotImplemented;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            return false;
        }

        #endregion

        #region _Dispose pattern_
        ///<summary>
        ///  <para>Проверяет состояние управляемой области кода, подготавливая таким образом платформу для освобождения ресурсов.</para>
        ///  /// <para>
        ///  IDisposable include requires a call to GC.SuppressFinalize( ) 
        ///  because finalization calls Dispose.  
        ///  Access to reference-type members must be 
        ///  restricted to the disposing case, but access to value type
        ///  (unsafe fixed) members can be in either cleaning-up case.  
        ///  Avoid using clean-up and virtual functions.
        ///  </para> 
        ///</summary>
        ///
        ///<remarks>
        /// <para>
        /// Использование <see cref="Multicad.McObject">McObject</see>  не требует вызова метода <see cref="Multicad.McObject.Dispose()">Dispose()</see>,
        /// так как работа с платформой регламентируется внутренней системой управления памятью.
        /// </para>
        ///
        /// <para>
        /// При работе с деструкторами в С#, в частности, следуйте определенным правилам
        ///     -вызывайте метод GC.SuppressFinalize(this); в методе Dispose() при ненулевом значении
        ///     параметра disposing;
        ///     - в перекрытом методе Dispose() не вызывайте методы, имеющие доступ к объектам
        ///     ссылочных или других типов;               
        ///     - не вызывайте деструкторы и освобождайте неуправляемые ресурсы, если Вы не
        ///     уверены на сто процентов в их корректном удалении.
        /// </para>
       /// </remarks>   
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both the disposing and finalizing paths end in _finalizeObj.
            if (disposing)
            {
                _releaseObj();
                return;
            }
            _finalizeObj();
        }



        /// <summary>
        /// <para>
        /// Освобождает ресурсы, занятые экземпляром класса <c>McObject.</c>
        /// </para> 
        /// 
        /// <para>
        /// Call Dispose when you are finished using the McObject. 
        /// The Dispose method leaves the McObject in an unusable state. 
        /// After calling Dispose, you must release all references to the 
        /// McObject so the garbage collector can reclaim the memory that the McObject was occupying. 
        /// </para> 
        /// Dispose() calls protected Dispose(Boolean) 
        /// passing the true value.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// Использование <see cref="Multicad.McObject">McObject</see>  не требует вызова метода <see cref="Multicad.McObject.Dispose()">Dispose()</see>,
        /// так как работа с платформой регламентируется внутренней системой управления памятью,
        /// однако это разрешается.
        /// </para>
        /// </remarks> 
        public void Dispose()
        {
            // The finalizer is suppressed only after Dispose returns without throwing.
            Dispose(true);

            // If Dispose finished with no exceptions,
            // we can safely remove our object from the finalization queue.
            GC.SuppressFinalize(this);            
            
        }
        #endregion


    }
}
