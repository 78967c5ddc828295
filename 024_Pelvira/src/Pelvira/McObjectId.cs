using System;

namespace Pelvira
{
#region GeObjectId
    /// <summary>
    /// Идентификатор объекта. Представляет собой 16-байтовую строку (128 бит),
    /// уникально идентифицирующую объект в пределах сеанса работы.
    /// Используется в основном как ключ для различных словарей и контейнеров.
    /// </summary>
    [Serializable]
    public partial struct McObjectId
    {
        #region Implementation
        internal System.Guid m_id;

		/// <summary>
		/// Оператор преобразования к простому System.Guid
		/// </summary>
		/// <param name="v_">SpmsId</param>
		/// <returns>Результат</returns>
		public static implicit operator System.Guid(McObjectId v_)
		{
			return v_.m_id;
		}

		/// <summary>
		/// Converts a native work ID to a Guid once; later, equality and hashing use only that
		/// Guid.
		/// </summary>
		internal unsafe McObjectId(mcsWorkID* Id) 
		{
            m_id = GuidF(Id);    
		}
        #endregion

        #region Methods
        /// <summary>
        /// Переопределение метода GetHashCode.
        /// </summary>
		public override int GetHashCode()
		{
			// Hash and the ==/!= operators both use m_id, so equal IDs always hash alike and the
			// struct works as a dictionary key.
			return m_id.GetHashCode();
		}
        #endregion

        #region Operators
        /// <summary>
		/// Оператор сравнения объектов. Возвращает истину, если объекты равны.
        /// </summary>
        /// <param name="a">Первый объект</param>
        /// <param name="b">Второй объект</param>
        /// <returns>Результат</returns>
        public static bool operator ==(McObjectId a, McObjectId b)
		{
            return a.m_id == b.m_id;
		}

		/// <summary>
		/// Оператор сравнения объектов. Возвращает истину, если объекты не равны.
		/// </summary>
		/// <param name="a">Первый объект</param>
		/// <param name="b">Второй объект</param>
		/// <returns>Результат</returns>
        public static bool operator !=(McObjectId a, McObjectId b)
		{
			return a.m_id != b.m_id;
		}
        #endregion

        #region Members
        /// <summary>
        /// Получение объекта по его ID.
        /// </summary>
		/// <returns>Указатель на NativeMcObject, если объект с заданным ID 
		/// существует, и null в противном случае</returns>
		public McObject GetObject()
        {
            return Pelvira.DatabaseServices.McObjectManager.GetObject(this);
        }
        
        /// <summary>
        /// Порождение текстового представления объекта. Переопредение метода ToString.
        /// Возвращает сформированную строку.
		/// </summary>
		/// <returns>Полученная строка. Представляет собой разделенные дефисом пять
        /// шестнадцатиричных чисел</returns>
		public override string ToString()
		{
            return m_id.ToString();
		}

		/// <summary>
        /// Внутренний метод сериализации, не требует вмешательства пользователя.
		/// </summary>
		/// <param name="context">Контекст сериализации</param>
        [System.Runtime.Serialization.OnSerialized()]
		internal void OnSerializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            Pelvira.CustomObjectBase.Serialization.McSerializationContext mContext =
                context.Context as Pelvira.CustomObjectBase.Serialization.McSerializationContext;

            // Only a McSerializationContext records the ID; other serialization contexts leave it
            // unchanged.
            if (mContext != null)
                mContext.OnWriteID(this);
        }

		/// <summary>
        /// Внутренний метод десериализации, не требует вмешательства пользователя.
		/// </summary>
        /// <param name="context">Контекст сериализации</param>
        [System.Runtime.Serialization.OnDeserialized()]
		internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
            Pelvira.CustomObjectBase.Serialization.McSerializationContext mContext = 
                context.Context as Pelvira.CustomObjectBase.Serialization.McSerializationContext;

            // The ID is replaced from the context only in DWG serialization with a
            // McSerializationContext; otherwise the deserialized Guid is kept as it is.
            if (Pelvira.CustomObjectBase.Serialization.McSerializationContext.IsDwgSerialize(context) && mContext != null)
                mContext.OnReadID(ref this);
        }//OnDeserializedMethod
		#endregion
    }	
#endregion
}
