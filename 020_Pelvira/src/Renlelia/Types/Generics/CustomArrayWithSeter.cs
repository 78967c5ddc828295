namespace Renlelia.Types.Generics
{
    /// <summary>
    /// Indexed collection whose elements can also be set through the indexer: subclasses supply
    /// getValue, setValue and Count; enumeration and copying come from CustomArrayWithoutSeter.
    /// </summary>
    [System.Serializable]
    public abstract class CustomArrayWithSeter<T> : CustomArrayWithoutSeter<T>
    {
        public new T this[int index]
        {
            get { return getValue(index); }
            set { setValue(index, value); }
        }

        protected abstract void setValue(int index, T value);

        public override bool IsReadOnly { get { return false; } }
    }
}
