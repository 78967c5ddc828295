/*
 * Restores a dimension's real value, and optionally the expression that produced it with named
 * attached object ids, from either of two sources: a sequential McStream inside a version-2 block,
 * or a keyed McSerializationInfo with major version 1. Both readers reset the four shared fields
 * to defaults first. They then read a flag saying whether expression data follows, and read the
 * value last. RealValue exposes the result.
 */
using System.Collections.Generic;
using Pelvira;
using Pelvira.Geometry;
namespace McKM
{
  // Класс расширения для хранения примитива размера
  public partial class KmExpressionPropertyContainer : IMcStreamSerializable, IMcSerializable
  {
    // Получить вещественное значение
    public double RealValue
    {
      get 
      {
        return _rValue;
      }
    }
    // Итерфейс IMcStreamSerializable
    public virtual bool SupportMcStreamSerialization()
    {
      return true; // Поддержка сериализации
    }
    // Запись данных в выходной поток
    public virtual hresult write(McStream stream)
    {
      return hresult.s_Ok;
    }
    // Чтение данных из входного потока
    public virtual hresult read(McStream stream)
    {
      // Получим указатель на потоковый сериализатор
      McStream serializer = stream;

      // Читаем данные из потока
      short iMajor = 0;
      short iMinor = 0;
      // The version block must open before any field and close after the value. The minor version
      // is read but not checked.
      if (!serializer.ReadVersionBlockStart(out iMajor, out iMinor))
        return hresult.e_Fail;
      if (iMajor != 2)
        return hresult.e_Fail;

      // Fields are cleared before reading, so a failure partway leaves the defaults plus whatever
      // was already read.
      _expression = null;
      _attachedObjects = null;
      _valueIsValid = true;;
      _rValue = 0;

      bool needExecution = false;
      if (!serializer.GetBool(out needExecution))
        return hresult.e_Fail;
      // Without the flag, only the value follows: the expression and attached objects stay null
      // and the value counts as valid.
      if (needExecution)
      {
        if (!serializer.GetString(out _expression))
          return hresult.e_Fail;

        string[] array = null;
        if (!serializer.GetStringArr(out array))
          return hresult.e_Fail;

        McObjectId[] objIds = null;
        if (!serializer.GetIdArr(out objIds))
          return hresult.e_Fail;

        // Names and ids are paired by index, e.g. names {"a","b"} with ids {x,y} give a→x and b→y.
        // A null or empty name array leaves the dictionary null, and a repeated name makes
        // Dictionary.Add throw.
        if (array != null)
        {
          int n = array.Length;
          for (int i = 0; i < n; ++i)
          {
            if (_attachedObjects == null)
              _attachedObjects = new Dictionary<string, McObjectId>();
            _attachedObjects.Add(array[i], objIds[i]);
          }
        }

        if (!serializer.GetBool(out _valueIsValid))
          return hresult.e_Fail;

      }

      // The value is read in both cases, after any expression data.
      if (!serializer.GetDouble(out _rValue))
        return hresult.e_Fail;

      if (!serializer.ReadVersionBlockEnd())
        return hresult.e_Fail;

      return hresult.s_Ok;
    }
    #region IMcSerializable implementation
    // Запись данных в поток не поддерживается
    hresult IMcSerializable.OnMcSerialization(McSerializationInfo info)
    {
      return hresult.e_NotImplemented;
    }
    // Чтение данных из потока
    public hresult OnMcDeserialization(McSerializationInfo info)
    {
      int iMajor = -1;
      if (!info.GetValue("Major", out iMajor))
        return hresult.e_Fail;
      // The keyed format accepts only major version 1, unlike the stream format's 2. The minor
      // version must be present but is unused.
      if (iMajor != 1)
        return hresult.e_Fail;

      int iMinor = -1;
      if (!info.GetValue("Minor", out iMinor))
        return hresult.e_Fail;

      _expression = null;
      _attachedObjects = null;
      _valueIsValid = true;;
      _rValue = 0;

      bool needExecution = false;
      // Same flag, fields and pairing rules as the stream reader, with each item fetched by its
      // key.
      if (!info.GetValue("HasExpression", out needExecution))
        return hresult.e_Fail;
      if (needExecution)
      {
        if (!info.GetValue("Expression", out _expression))
          return hresult.e_Fail;

        string[] array = null;
        if (!info.GetValue("AttachedObjectNames", out array))
          return hresult.e_Fail;

        McObjectId[] objIds = null;
        if (!info.GetValue("AttachedObjectIds", out objIds))
          return hresult.e_Fail;

        if (array != null)
        {
          int n = array.Length;
          for (int i = 0; i < n; ++i)
          {
            if (_attachedObjects == null)
              _attachedObjects = new Dictionary<string, McObjectId>();
            _attachedObjects.Add(array[i], objIds[i]);
          }
        }

        if (!info.GetValue("ValueIsValid", out _valueIsValid))
          return hresult.e_Fail;

      }

      if (!info.GetValue("Value", out _rValue))
        return hresult.e_Fail;

      return hresult.s_Ok;
    }
    #endregion
    #region fields
    Dictionary<string, McObjectId> _attachedObjects = null; // Зависимые от макропараметров объекты
    string _expression = null; // Выражение, генерирующее значение размера
    bool _valueIsValid = true; // Действительно ли существующее значение
    double _rValue = 0; // Вещественное значение
    #endregion
  }
}
