/*
 * Wraps an external parametric object as a custom drawing entity and exposes its public parameters
 * as editable properties. Initialize copies the chosen parameters into a McParametricObjectRef.
 * Afterwards, numeric parameters are driven by expression containers, and each container writes
 * its value back into the parameter table through ValueChanged. OnUpdate refreshes the containers
 * first and then, for 3D objects, rebuilds the solid body, the attachment and the transform;
 * OnDraw shows a preview cached from that body. write and read store the state in one versioned
 * block in a fixed order, and a set of joint ids records links to joint instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Runtime;
using McKM.Resources;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM
{
  [CustomEntity("{EC8B2AF2-8C18-4D69-B074-C34BBF19A5AD}", "KmParametricObject", "McKM.Resources.Strings.resources/ParametricObjectClsName")]
  public class KmParametricObject : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IMcStreamSerializable,
                                    IKmGenericObjInst3d
  {
    /// <summary>
    /// Bit set persisted as an int by write. Initialized is set once by Initialize, Is3d selects
    /// the 3D draw and update paths, and TfmValid marks _tfm as current until InvalidateTfm clears
    /// it.
    /// </summary>
    [Flags]
    private enum Flags
    {
      None = 0x0,
      Initialized = 0x1,
      Is3d = 0x2,

      TfmValid = 0x4
    }

    private Flags _flags;

    private McParametricObjectRef _parametricObjectRef;

    /// <summary>
    /// Stays identity until UpdateTfm3d copies it from an attachment or read loads it from a
    /// stream.
    /// </summary>
    private Matrix3d _tfm = Matrix3d.Identity;

    private string _objectType;
    private string _objectSubtype;

    private SolidBody _solidBody;

    private McCxImage _3dImage;

    /// <summary>
    /// Maps each kept parameter name to the display name passed to Initialize; only NUM and STR
    /// public parameters that were listed there end up here.
    /// </summary>
    private readonly Dictionary<string, string> _parameterNames = new Dictionary<string, string>();

    /// <summary>
    /// Keyed by parameter name; Initialize creates containers only for NUM parameters, so string
    /// parameters are edited directly in the parameter table.
    /// </summary>
    private readonly Dictionary<string, ExpressionParameterContainer>
      _expressionParameterContainers = new Dictionary<string, ExpressionParameterContainer>();

    private KmObjectAttachment _kmObjectAttachment;

    // Для соединения с узлами.
    private readonly HashSet<McObjectId> m_jointIds = new HashSet<McObjectId>();

    /// <summary>
    /// Both constructors pass the same overlay mode to the base and leave every field at its
    /// default, so the object is unusable for parameters until Initialize or read runs.
    /// </summary>
    public KmParametricObject()
      : base(ObjectOverlays.OverlayModeEnum.kOarExcavated)
    {
    }

    public KmParametricObject(CreateObjectFlags createFlags)
      : base(ObjectOverlays.OverlayModeEnum.kOarExcavated)
    {
    }

    public static Guid TypeID => GetTypeID(typeof(KmParametricObject));

    public bool Is3d => AreFlagsSet(Flags.Is3d);

    public string ObjectType => _objectType;

    public string ObjectSubtype => _objectSubtype;

    public bool HasKmObjectAttachment => _kmObjectAttachment != null;

    /// <summary>
    /// Checks HasKmObjectAttachment first, so asking whether the object is attached never creates
    /// an attachment as a side effect.
    /// </summary>
    public bool IsAttached => HasKmObjectAttachment && !KmObjectAttachment.IdAttachTo.IsNull;

    public KmObjectAttachment KmObjectAttachment
    {
      get
      {
        // Created lazily on first access. TryModify runs before the field is assigned, and the
        // handler clears TfmValid whenever the attachment's parameters change, so the next
        // UpdateTfm3d recomputes _tfm.
        if (_kmObjectAttachment == null)
        {
          TryModify();
          _kmObjectAttachment = new KmObjectAttachment(this);
          _kmObjectAttachment.ParametersChanged += (s, e) => { InvalidateTfm(); };
        }

        return _kmObjectAttachment;
      }
    }

    /// <summary>
    /// Словарь: <Имя параметра (в классе-наследнике); Локализованное имя>
    /// </summary>
    /// <returns>Словарь: <Имя параметра (в классе-наследнике); Локализованное имя></returns>
    public virtual Dictionary<string, string> GetParameterNames()
    {
      return new Dictionary<string, string>();
    }

    /// <summary>
    /// Returns true at once if already initialized, ignoring the new arguments; on a failed element
    /// lookup it returns false and leaves every flag unset.
    /// </summary>
    public bool Initialize(long elementId,
                           IDictionary<string, string> parameterNames, bool b3d)
    {
      if (AreFlagsSet(Flags.Initialized))
      {
        return true;
      }

      var objRef = new McParametricObject(b3d);
      if (!objRef.Initialize(elementId))
      {
        return false;
      }

      // Type and subtype are read only inside this block, so with a null or empty name map they
      // stay unset and no parameters are kept. Example: names {L: Length, Mat: Material} with
      // public L (NUM), Mat (STR) and strTheType (STR) yields a container for L, two name entries
      // and the type string.
      if ((parameterNames != null) && (parameterNames.Count != 0))
      {
        // Выделение общедоступных параметров и имен параметров.
        foreach (var exValue in objRef.Public)
        {
          var name = exValue.Name;
          var exType = exValue.ValueType;

          switch (name)
          {
            case "strTheType":
              if (exType == Pelvira.Services.ValTps.STR)
              {
                _objectType = (string)exValue.Value;
              }
              break;

            case "strTheSubType":
              if (exType == Pelvira.Services.ValTps.STR)
              {
                _objectSubtype = (string)exValue.Value;
              }
              break;
          }

          if (parameterNames.ContainsKey(name) &&
              (exType == Pelvira.Services.ValTps.NUM || exType == Pelvira.Services.ValTps.STR))
          {
            if (exType == Pelvira.Services.ValTps.NUM)
            {
              AddExpressionParameterContainer(name, parameterNames[name]);
            }

            _parameterNames.Add(name, parameterNames[name]);
          }
        }
      }

      // The reference is built with exactly the kept names as keys; the Get/Set parameter methods
      // below can only reach these keys.
      _parametricObjectRef = new McParametricObjectRef(b3d);
      _parametricObjectRef.InitByObject(objRef, new List<string>(_parameterNames.Keys));

      // Flags are set together at the end, so a failed lookup above never leaves the object
      // half-marked as initialized.
      Flags flags = Flags.Initialized;
      if (b3d)
      {
        flags |= Flags.Is3d;
      }

      SetFlags(flags);
      return true;
    }

    public override List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId)
    {
      // Extends the base list in place with the ids each expression depends on and, when attached,
      // with the attachment's dependencies.
      List<McObjectId> ids = base.GetDependsOn(AutoReplaceSubentIdByParentId);

      foreach (var expressionParameterContainer in _expressionParameterContainers.Values)
      {
        expressionParameterContainer.GetDependsOn(ref ids);
      }

      if (IsAttached)
      {
        KmObjectAttachment.GetDependsOn(ref ids);
      }

      return ids;
    }

    #region IMcX3dQueryable

    /// <summary>
    ///   Получение ECS (Equipment Coordinate System) объекта.
    ///   ECS задается матрицей 4-го порядка, которая переводит
    ///   локальный объект в систему объекта.
    ///   При этом нулевая координата - это координата вставки объекта.
    /// </summary>
    /// <param name="tfm">OutConst matrix of the 3D object_</param>
    /// <returns>
    ///   Whether the parameter can be retrieved or not.
    /// </returns>
    public override bool GetECS(out Matrix3d tfm)
    {
      // Always succeeds and returns the stored matrix, which may be stale while TfmValid is clear
      // until the next UpdateTfm3d.
      tfm = _tfm;
      return true;
    }

    #endregion

    public bool GetDoubleParameterValue(string parameterName, out double parameterValue)
    {
      parameterValue = 0;
      if (!AreFlagsSet(Flags.Initialized))
      {
        return false;
      }

      object paramObject;
      if (!_parametricObjectRef.m_params.TryGetValue(parameterName, out paramObject))
      {
        return false;
      }

      // Fails for an unknown name; otherwise success depends on whether KmUtil.ObjToDouble can
      // convert the stored object.
      return KmUtil.ObjToDouble(paramObject, out parameterValue);
    }

    public bool SetDoubleParameterValue(string parameterName, double parameterValue)
    {
      if (!AreFlagsSet(Flags.Initialized))
      {
        return false;
      }

      // Only existing keys can be overwritten; a new name is rejected rather than added.
      if (!_parametricObjectRef.m_params.ContainsKey(parameterName))
      {
        return false;
      }

      _parametricObjectRef.m_params[parameterName] = parameterValue;
      return true;
    }

    public bool GetStringParameterValue(string parameterName, out string parameterValue)
    {
      parameterValue = null;
      if (!AreFlagsSet(Flags.Initialized))
      {
        return false;
      }

      object paramObject;
      if (!_parametricObjectRef.m_params.TryGetValue(parameterName, out paramObject))
      {
        return false;
      }

      // A null value stays null and a string is returned unchanged; any other type goes through
      // ToString, so a boxed double such as 2.5 comes back as its culture-formatted text.
      if ((paramObject == null) ||
          (paramObject is string))
      {
        parameterValue = (string)paramObject;
      }
      else
      {
        parameterValue = paramObject.ToString();
      }

      return true;
    }

    public bool SetStringParameterValue(string parameterName, string parameterValue)
    {
      if (!AreFlagsSet(Flags.Initialized))
      {
        return false;
      }

      if (!_parametricObjectRef.m_params.ContainsKey(parameterName))
      {
        return false;
      }

      _parametricObjectRef.m_params[parameterName] = parameterValue;
      return true;
    }

    #region PersistentObject (entity) handling functions.

    /// <summary>
    /// Функция, вызываемая при необходимости фрагментирования объекта.
    /// Для корректного фрагментирования каждый отрисовываемый примитив
    /// маркируется идентификатором объекта ID и его субиндексом.
    /// </summary>
    /// <param name="geometryBuilder">Builder графических примитивов.</param>
    public override void OnDraw(GeometryBuilder geometryBuilder)
    {
      // The builder is cleared first so every redraw starts from nothing, and the colour is taken
      // from the object.
      geometryBuilder.Clear();

      geometryBuilder.Color = Colors.ByObject;

      geometryBuilder.Is3d = Is3d;

      if (Is3d)
      {
        OnDraw3d(geometryBuilder);
      }
      else
      {
        OnDraw2d(geometryBuilder);
      }
    }

    public override hresult OnEvent(McEntity.Events ev, object param)
    {
      // On rebuild the expression containers and the attachment are only invalidated, and the
      // event is answered here without reaching the base handler; every other event goes to the
      // base.
      if (ev == McEntity.Events.Rebuild)
      {
        foreach (var expressionParameterContainer in _expressionParameterContainers.Values)
        {
          expressionParameterContainer.Invalidate();
        }

        if (IsAttached)
        {
          KmObjectAttachment.Invalidate();
        }

        return hresult.s_Ok;
      }

      return base.OnEvent(ev, param);
    }

    public override void OnPersistentReactor(McDbObject dbObject, bool erased)
    {
      base.OnPersistentReactor(dbObject, erased);

      var id = dbObject.ID;

      // Each container decides for itself whether the changed object is one of its dependencies;
      // the attachment only hears about it for attached 3D objects.
      foreach (var expressionParameterContainer in _expressionParameterContainers.Values)
      {
        expressionParameterContainer.InvalidateIfDependsOn(id);
      }

      if (Is3d && IsAttached)
      {
        KmObjectAttachment.OnReactor(dbObject, erased);
      }
    }

    /// <summary>
    /// Функция, вызываемая при необходимости провести пересчет прокси объекта.
    /// На входе в функцию не определены, в общем случае, координаты и разметка
    /// объекта (X - выдачу прежнюю, Box не установлены, ECS - прежнее).
    /// </summary>
    /// <returns>I-го порядка. Если метод возвращает код отличный от hresult.EOK,
    ///     C3D отменит все внесенные в прокси объекты изменения, включая
    ///     атрибуты объекта.
    /// </returns>
    public override hresult OnUpdate()
    {
      // Containers are updated before the geometry, so any value they push into the parameter
      // table through ValueChanged is in place when the body is rebuilt.
      foreach (var expressionParameterContainer in _expressionParameterContainers.Values)
      {
        expressionParameterContainer.Update();
      }

      if (Is3d)
      {
        return OnUpdate3d();
      }

      return OnUpdate2d();
    }

    public override hresult PlaceObject(McEntity.PlaceFlags placeFlags)
    {
      McDbEntity entity = DbEntity;
      // An entity not yet in a document is added to the current one; if that fails, placement
      // fails.
      if (entity.DocumentID.IsNull)
      {
        if (!entity.AddToCurrentDocument())
        {
          return hresult.e_Fail;
        }
      }

      // HasKmObjectAttachment is tested before the getter so placing does not create an
      // attachment; the transform is refreshed right after attaching.
      if (Is3d && HasKmObjectAttachment && KmObjectAttachment.AttachOnPlace)
      {
        KmObjectAttachment.Attach();

        UpdateTfm3d();
      }

      return hresult.s_Ok;
    }

    #endregion

    #region Extended flags.

    /// <summary>
    /// True only when every requested bit is set; IsAnyFlagSet below needs just one of them.
    /// </summary>
    private bool AreFlagsSet(Flags flags)
    {
      return (_flags & flags) == flags;
    }

    private bool IsAnyFlagSet(Flags flags)
    {
      return (_flags & flags) != Flags.None;
    }

    /// <summary>
    /// Both helpers call TryModify only when a bit would actually change, leave the flags alone if
    /// TryModify returns false, and return the flags as they were before the call. Example: with
    /// Initialized set, SetFlags(Initialized | Is3d) compares 1 with 3, sets the flags to 3 and
    /// returns 1.
    /// </summary>
    private Flags ResetFlags(Flags flags)
    {
      Flags prevFlags = _flags;
      if (((_flags & flags) != Flags.None) && (TryModify()))
      {
        _flags &= ~flags;
      }

      return prevFlags;
    }

    private Flags SetFlags(Flags flags)
    {
      Flags prevFlags = _flags;
      if (((_flags & flags) != flags) && (TryModify()))
      {
        _flags |= flags;
      }

      return prevFlags;
    }

    #endregion

    #region Expressions.

    private ExpressionParameterContainer AddExpressionParameterContainer(string parameterName,
                                                                         string parameterLocalName)
    {
      // A null or empty name gives null; an existing container is returned as it is, so a name
      // never gets a second container through this overload.
      if (string.IsNullOrEmpty(parameterName))
      {
        return null;
      }

      // В случае, если контейнер уже существует, возвращаем его.
      ExpressionParameterContainer expressionParameterContainer = null;
      if (_expressionParameterContainers.TryGetValue(parameterName, out expressionParameterContainer))
      {
        return expressionParameterContainer;
      }

      // В противном случае создаем новый и добавляем его.
      expressionParameterContainer = new ExpressionParameterContainer(this, parameterName, parameterLocalName);
      AddExpressionParameterContainer(expressionParameterContainer);

      return expressionParameterContainer;
    }

    private void AddExpressionParameterContainer(ExpressionParameterContainer expressionParameterContainer)
    {
      if (expressionParameterContainer == null)
      {
        return;
      }

      // Stores the container under its own ParameterName and subscribes to it, so its value
      // changes flow into the parameter table.
      _expressionParameterContainers[expressionParameterContainer.ParameterName] = expressionParameterContainer;
      expressionParameterContainer.ValueChanged += ExpressionParameterValueChanged;
    }

    private bool RemoveExpressionParameterContainer(string parameterName)
    {
      if (string.IsNullOrEmpty(parameterName))
      {
        return false;
      }

      ExpressionParameterContainer expressionParameterContainer = null;
      if (_expressionParameterContainers.TryGetValue(parameterName, out expressionParameterContainer))
      {
        // Unsubscribes before removing, so a detached container can no longer write into this
        // object's parameters.
        expressionParameterContainer.ValueChanged -= ExpressionParameterValueChanged;
        _expressionParameterContainers.Remove(parameterName);
        return true;
      }

      return false;
    }

    private void ExpressionParameterValueChanged(object sender,
                                                 EventArgs args)
    {
      var erpr = sender as ExpressionParameterContainer;
      if (erpr == null)
      {
        return;
      }

      string parameterName = erpr.ParameterName;
      object paramObject = null;
      // Only names already in the parameter table are updated, and an equal value returns early so
      // no modification is recorded.
      if (_parametricObjectRef.m_params.TryGetValue(parameterName, out paramObject))
      {
        if (paramObject.Equals(erpr.RealValue))
        {
          return;
        }

        TryModify();
        _parametricObjectRef.m_params[parameterName] = erpr.RealValue;
      }
    }
    #endregion

    #region IMcStreamSerializable members

    /// <summary>
    ///   Функция возвращает признак поддержки сериализации прокси объекта.
    ///   Если функция возвращает false, методы read и write будет вызваны не будут.
    /// </summary>
    public override bool SupportMcStreamSerialization()
    {
      return true;
    }

    /// <summary>
    ///   Функция сохраняет прокси объект в поток.
    /// </summary>
    /// <param name="stream">Поток.</param>
    /// <returns>I-го порядка. Если метод возвращает код отличный от hresult.EOK,
    ///      С3D отменит все внесенные в прокси объект изменения, но
    ///      объект останется в чертеже.
    /// </returns>
    public override hresult write(McStream stream)
    {
      // Field order is fixed and read mirrors it exactly: flags, optional reference, type,
      // subtype, matrix, the 3D-only image and attachment, names, containers, then joint ids.
      // Flags come first so read knows whether the 3D section follows.
      stream.WriteVersionBlockStart(1,
                                    1);

      stream.PutInt((int)_flags);

      bool isObjectRef = (_parametricObjectRef != null);
      stream.PutBool(isObjectRef);

      if (isObjectRef)
      {
        _parametricObjectRef.write(stream);
      }

      stream.PutString(_objectType);
      stream.PutString(_objectSubtype);

      stream.PutMatrix(_tfm);

      if (Is3d)
      {
        bool is3dImage = (_3dImage != null);
        stream.PutBool(is3dImage);
        if (is3dImage)
        {
          _3dImage.write(stream);
        }

        bool is3dAttachment = IsAttached;
        stream.PutBool(is3dAttachment);
        if (is3dAttachment)
        {
          KmObjectAttachment.write(stream);
        }
      }

      int parameterNamesCount = _parameterNames.Count;
      stream.PutInt(parameterNamesCount);
      foreach (var pair in _parameterNames)
      {
        stream.PutString(pair.Key);
        stream.PutString(pair.Value);
      }

      stream.PutInt(_expressionParameterContainers.Count);
      foreach (var pair in _expressionParameterContainers)
      {
        stream.PutString(pair.Key);
        pair.Value.write(stream);
      }

      // Идентификаторы объектов, которые соединяются в узле. Версия 2.
      stream.PutIdArr(m_jointIds.ToArray());

      stream.WriteVersionBlockEnd();
      return hresult.s_Ok;
    }

    /// <summary>
    ///   Функция считывает прокси объект из потока.
    /// </summary>
    /// <param name="stream">Поток.</param>
    /// <returns>I-го порядка. Если метод возвращает код отличный от hresult.EOK,
    ///   С3D отменит все внесенные в прокси объект изменения, или, если
    ///   прокси объект только вызван из потока, объект будет уничтожен.
    /// </returns>
    public override hresult read(McStream stream)
    {
      // Only major version 1 is accepted. Fields are reset before reading, so a failure part-way
      // leaves the object partly loaded rather than holding old values.
      short version0 = 0;
      short version1 = 0;
      if (!stream.ReadVersionBlockStart(out version0,
                                        out version1))
      {
        return hresult.e_Fail;
      }

      if (version0 != 1)
      {
        return hresult.e_Fail;
      }

      _flags = Flags.None;
      _parametricObjectRef = null;
      _objectType = null;
      _objectSubtype = null;
      _3dImage = null;
      _kmObjectAttachment = null;

      int flags;
      if (!stream.GetInt(out flags))
      {
        return hresult.e_Fail;
      }

      // Flags are assigned directly, without SetFlags, so no modification is recorded while
      // loading.
      _flags = (Flags)flags;

      bool isObjectRef = false;
      if (!stream.GetBool(out isObjectRef))
      {
        return hresult.e_Fail;
      }

      if (isObjectRef)
      {
        _parametricObjectRef = new McParametricObjectRef();
        if (_parametricObjectRef.read(stream).IsFailure())
        {
          return hresult.e_Fail;
        }
      }

      if (!stream.GetString(out _objectType))
      {
        return hresult.e_Fail;
      }

      if (!stream.GetString(out _objectSubtype))
      {
        return hresult.e_Fail;
      }

      if (!stream.GetMatrix(ref _tfm))
      {
        return hresult.e_Fail;
      }

      if (Is3d)
      {
        bool is3dImage = false;
        if (!stream.GetBool(out is3dImage))
        {
          return hresult.e_Fail;
        }

        if (is3dImage)
        {
          _3dImage = new McCxImage();
          if (_3dImage.read(stream).IsFailure())
          {
            return hresult.e_Fail;
          }
        }

        bool isAttached = false;
        if (!stream.GetBool(out isAttached))
        {
          return hresult.e_Fail;
        }

        if (isAttached)
        {
          // _kmObjectAttachment was reset above, so this getter builds a fresh attachment with its
          // transform handler before reading into it.
          if (KmObjectAttachment.read(stream).IsFailure())
          {
            return hresult.e_Fail;
          }
        }
      }

      _parameterNames.Clear();

      // The local flags variable is reused from here on as the counter for the name and container
      // loops.
      stream.GetInt(out flags);
      for (; flags > 0; --flags)
      {
        string key = string.Empty;
        string value = string.Empty;

        if (!stream.GetString(out key))
        {
          return hresult.e_Fail;
        }

        if (!stream.GetString(out value))
        {
          return hresult.e_Fail;
        }

        _parameterNames.Add(key, value);
      }

      // Old containers are unsubscribed before the dictionary is cleared, so they stop writing
      // into the parameter table.
      foreach (var expressionParameterContainer in _expressionParameterContainers.Values)
      {
        expressionParameterContainer.ValueChanged -= ExpressionParameterValueChanged;
      }

      _expressionParameterContainers.Clear();
      if (!stream.GetInt(out flags))
      {
        return hresult.e_Fail;
      }

      for (; flags > 0; --flags)
      {
        string key = string.Empty;
        if (!stream.GetString(out key))
        {
          return hresult.e_Fail;
        }

        // A container's display name comes from the names just read, which is why names must
        // precede containers in the stream.
        var expressionParameterContainer = new ExpressionParameterContainer(this, key, _parameterNames[key]);
        if (expressionParameterContainer.read(stream).IsFailure())
        {
          return hresult.e_Fail;
        }

        AddExpressionParameterContainer(expressionParameterContainer);
      }

      // Идентификаторы объектов, которые соединяются в узле. Версия 2.
      m_jointIds.Clear();
      // A 1.1 block, as write produces, holds them.
      if (version1 >= 1)
      {
        McObjectId[] jointIds = null;
        if (!stream.GetIdArr(out jointIds))
        {
          return hresult.e_Fail;
        }

        m_jointIds.UnionWith(jointIds);
      }

      if (!stream.ReadVersionBlockEnd())
      {
        return hresult.e_Fail;
      }

      return hresult.s_Ok;
    }

    #endregion

    #region IMcDynamicProperties

    public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
    {
      // Setting exclusive to true signals that this list is meant as the object's whole property
      // set; an uninitialized object gives an empty one.
      exclusive = true;

      var properties = new List<McDynamicProperty>();

      if (!AreFlagsSet(Flags.Initialized))
      {
        return properties;
      }

      // One property per parameter-table key, so only the names kept at Initialize appear,
      // followed by any attachment properties.
      foreach (string param in _parametricObjectRef.m_params.Keys)
      {
        McDynamicProperty property = GetPropertyInternal(param);
        if (property != null)
        {
          properties.Add(property);
        }
      }

      if (Is3d && IsAttached)
      {
        KmObjectAttachment.GetProperties(properties);
      }

      return properties;
    }

    public McDynamicProperty GetProperty(string propertyName)
    {
      if (!AreFlagsSet(Flags.Initialized))
      {
        return null;
      }

      return GetPropertyInternal(propertyName);
    }

    private McDynamicProperty GetPropertyInternal(string propertyName)
    {
      object paramValue;

      ExpressionParameterContainer expressionParameterContainer;
      // Lookup order is expression container, then plain parameter, then attachment. A numeric
      // parameter therefore appears as an expression property with its display name, while a plain
      // one uses its raw name as the label.
      if (_expressionParameterContainers.TryGetValue(propertyName, out expressionParameterContainer))
      {
        _parametricObjectRef.m_params.TryGetValue(propertyName, out paramValue);

        var property = new KmExpressionProperty(this, propertyName,
                                                expressionParameterContainer.ParameterDisplayName,
                                                expressionParameterContainer,
                                                paramValue);
        property.SetCategory(Strings.Parameters);
        property.SetReadOnly(-1);
        property.SetExAttributes(ExAttributesProperties.kWantChooseItems);

        return property;
      }

      if (_parametricObjectRef.m_params.TryGetValue(propertyName, out paramValue))
      {
        var property = new KmProp(this, propertyName, propertyName, paramValue);
        property.SetCategory(Strings.Parameters);
        property.SetReadOnly(-1);
        property.SetExAttributes(ExAttributesProperties.kWantChooseItems);

        return property;
      }

      if (Is3d && IsAttached)
      {
        McDynamicProperty property = KmObjectAttachment.GetProperty(propertyName);
        if (property != null)
        {
          return property;
        }
      }

      return null;
    }

    public bool SetPropertyValue(string propertyName, object value,
                                 ref object storedValue)
    {
      if (string.IsNullOrEmpty(propertyName) ||
          !AreFlagsSet(Flags.Initialized))
      {
        return false;
      }

      ExpressionParameterContainer expressionParameterContainer;
      // Parameters with a container are stored by the container itself; the same lookup order as
      // GetPropertyInternal decides who handles a name.
      if (_expressionParameterContainers.TryGetValue(propertyName, out expressionParameterContainer))
      {
        return expressionParameterContainer.SetValue(value, ref storedValue);
      }

      object paramValue;
      if (_parametricObjectRef.m_params.TryGetValue(propertyName, out paramValue))
      {
        // The static Equals is used, so a parameter that holds null is compared safely;
        // an equal value returns false without modifying.
        if (Equals(paramValue, value))
        {
          return false;
        }

        TryModify();
        _parametricObjectRef.m_params[propertyName] = value;
        storedValue = value;
        return true;
      }

      if (Is3d && IsAttached)
      {
        // A null result means the attachment does not own the name, which ends in false.
        bool? res = KmObjectAttachment.SetPropertyValue(propertyName, value, ref storedValue);
        if (res.HasValue)
        {
          return res.Value;
        }
      }

      return false;
    }

    #endregion

    #region Рисование объекта.

    /// <summary>
    /// 2D objects draw nothing and always update successfully.
    /// </summary>
    private void OnDraw2d(GeometryBuilder geometryBuilder)
    {
    }

    private hresult OnUpdate2d()
    {
      return hresult.s_Ok;
    }

    private void InvalidateTfm()
    {
      // Clearing TfmValid makes the next UpdateTfm3d recompute _tfm instead of returning early.
      TryModify();
      ResetFlags(Flags.TfmValid);
    }

    private void OnDraw3d(GeometryBuilder geometryBuilder)
    {
      // The preview is built lazily from the cached body and kept until OnUpdate3d clears it; with
      // no body nothing is drawn.
      if (_3dImage == null)
      {
        if (_solidBody != null)
        {
          TryModify();
          _3dImage = _solidBody.GetModelPreview(SolidBody.PreviewType.FE, -1);
        }
      }

      if (_3dImage != null)
      {
        geometryBuilder.Draw3dImage(_3dImage);
      }
    }

    private hresult OnUpdate3d()
    {
      // Dropping the preview forces OnDraw3d to rebuild it from the new body.
      _3dImage = null;

      SolidBody solidBody = GetSolidBody();
      // Bounds are passed on only when the body was built and is not empty, and only to an
      // attachment that already exists; they are set before the attachment's Update is called.
      if (BuildSolidBody(solidBody) &&
          !solidBody.IsEmpty &&
          HasKmObjectAttachment)
      {
        KmObjectAttachment.OwnerBounds = solidBody.Bounds;
      }

      if (IsAttached)
      {
        KmObjectAttachment.Update();
      }

      UpdateTfm3d();

      return hresult.s_Ok;
    }

    private void UpdateTfm3d()
    {
      // For 2D objects, or while the matrix is still valid, nothing happens; when not attached,
      // _tfm keeps its value but is still marked valid.
      if (!Is3d || AreFlagsSet(Flags.TfmValid))
      {
        return;
      }

      TryModify();

      if (IsAttached)
      {
        _tfm = KmObjectAttachment.GetTfm();
      }

      SetFlags(Flags.TfmValid);
    }

    public SolidBody GetSolidBody()
    {
      return GetSolidBody(false);
    }

    public bool BuildSolidBody(SolidBody solidBody)
    {
      if (solidBody == null)
      {
        return false;
      }

      // The target is cleared first, so on any failure it is left empty and false is returned. On
      // success the source body is updated, cloned with its history purged and joined into the
      // target.
      solidBody.Clear();
      var parametricObject = _parametricObjectRef.GetParametricObject_ro();
      if (parametricObject != null)
      {
        parametricObject.DbEntity.Update();
        var sb = parametricObject.GetSolidBody();
        if (sb != null)
        {
          sb = sb.CloneAndPurgeHistory();
          solidBody.BooleanOperation(sb, PartFeatureOperation.Join);
          return true;
        }
      }

      return false;
    }

    public SolidBody GetSolidBody(bool bAlsoBuildIt)
    {
      // The body is created only once and tagged with this object's ID. Building happens only on
      // that first creation when asked for, so later calls with true return the cached body as it
      // is.
      if (_solidBody == null)
      {
        _solidBody = new SolidBody(false);
        _solidBody.SetID(ID);

        if (bAlsoBuildIt && _solidBody.IsEmpty)
        {
          BuildSolidBody(_solidBody);
        }
      }

      return _solidBody;
    }

    public void DropSolidBody()
    {
      // The next GetSolidBody call creates a new, empty body; the cached preview is not touched.
      _solidBody = null;
    }

    #endregion Рисование объекта.

    #region Функции соединения параметрического объекта и узла.

    public bool AttachToJoint(McObjectId jointId)
    {
      // Only ids of KmJoint3dInstance objects are accepted; an id already in the set still returns
      // true without recording a modification.
      if (jointId.IdentifiesObjectOfTypeID(KmJoint3dInstance.TypeID))
      {
        if (!m_jointIds.Contains(jointId))
        {
          this.TryModify();
          m_jointIds.Add(jointId);
        }

        return true;
      }

      return false;
    }

    public bool DetachFromJoint(McObjectId jointId)
    {
      // Returns false without modifying when the id is not linked.
      if (m_jointIds.Contains(jointId))
      {
        this.TryModify();

        return m_jointIds.Remove(jointId);
      }

      return false;
    }

    public List<McObjectId> GetJointIds()
    {
      // Returns a copy, so callers cannot change the set directly.
      return new List<McObjectId>(m_jointIds);
    }

    public int GetJointIdsCount()
    {
      return m_jointIds.Count;
    }

    #endregion Функции соединения параметрического объекта и узла.

    /// <summary>
    /// Adds the parameter name and its display name to the base container; ParameterName is also
    /// its key in the owner's dictionary.
    /// </summary>
    private class ExpressionParameterContainer : KmExpressionPropertyContainer
    {
      private string _parameterName;
      private string _parameterDisplayName;

      public ExpressionParameterContainer(object owner, string parameterName, string parameterDisplayName)
        : base(owner)
      {
        _parameterName = parameterName;
        _parameterDisplayName = parameterDisplayName;
      }

      public string ParameterName => _parameterName;

      public string ParameterDisplayName => _parameterDisplayName;
    }
  }
}
