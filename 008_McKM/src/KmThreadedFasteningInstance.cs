/*
 * Custom 3D entity that draws a rectangular grid of copies of one fastener image on a face the
 * user picks. PlaceObject adds the entity to the document and loads the default bolt's image and
 * diameter. OnEdit starts face selection when no face is set, then runs a console menu inside an
 * undo point. Setters and selector events change fields, mark the entity modified and call Update.
 * OnUpdate then rebuilds the model from the fields and the face geometry, GetECS places the grid,
 * and OnDraw draws one image per cell. A reactor watches the face's host ECS, and write/read
 * persist the state in one versioned block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants.ObjectOverlays;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Runtime;
using McKM.ConsoleUI;
using McKM.Extensions;
using McKM.Selectors;
using McKM.Utilities;
using ICommand = McKM.ConsoleUI.ICommand;
using Mc3D = Pelvira.Mc3D;

namespace McKM;

/// <summary>
/// Класс для расстановки массива элементов крепежа
/// </summary>
[CustomEntity("{1B5B9EE7-C3B0-4CCC-A63A-FCD6FA6C8FB8}",
    HandleName = "KmThreadedFastening",
    RegisteredName = "McKM.Resources.Strings.resources/KmThreadedFasteningName")]
public class KmThreadedFasteningInstance : McOverlappedBase, IMcDynamicProperties
{
    /// <summary>
    /// Id элемента крепежа по умолчанию
    /// </summary>
    private const long DefaultBoltId = 5731401776320715417;
    /// <summary>
    /// Id в Базе элементов крепежа, под которым лежат графические примитивы, размеры, тип присоединения и другое
    /// </summary>
    private const long AbstractBoltId = 5427247045982790672;
    /// <summary>
    /// Id отверстия по умолчанию
    /// </summary>
    private const long DefaultHoleId = 5409862327687314630;

    private readonly Logger _logger;
    private readonly FastenerRepository _fastenerRepository;
    private readonly ExceptionHandler _exceptionHandler;
    private readonly ThreadedFasteningModel _threadedFasteningModel;
    private readonly InputJig _inputJig;
    private readonly ConsoleMenuFactory _consoleMenuFactory;
    /// <summary>
    /// Built on the first GetProperties call and reused afterwards, so every call returns the same
    /// property objects.
    /// </summary>
    private List<McDynamicProperty> _properties;
    /// <summary>
    /// Starts as an empty image. It is replaced by the bolt image in PlaceObject or filled by read,
    /// and OnDraw temporarily transforms this single instance for each copy.
    /// </summary>
    private McCxImage _image;
    private double _rotation;
    private ThreadedFasteningArrayType _threadedFasteningArrayType;
    private double _stepHorizontal;
    private double _stepVertical;
    private double _horizontalOffset;
    private double _verticalOffset;
    private double _planeOffset;
    private McObjectId _faceId;
    /// <summary>
    /// Vector from the face plane's origin to the picked point. OnUpdate adds it back to the
    /// current plane origin so the insertion point moves with the face.
    /// </summary>
    private Vector3d _displacementOrigin;
    /// <summary>
    /// Host ECS seen at the last update or reactor call. OnPersistentReactor compares against it to
    /// detect that the host has moved.
    /// </summary>
    private Matrix3d _faceHostEcs;
    private int _horizontalQuantity = 3;
    private int _verticalQuantity = 2;
    private double _diameterBolt = 1;

    /// <summary>
    /// Creates the helper objects. The model starts with a default RectangularArray, and OnUpdate
    /// replaces it before any drawing that depends on the fields.
    /// </summary>
    public KmThreadedFasteningInstance(CreateObjectFlags flags) : base(OverlayModeEnum.Overlayed)
    {
        _logger = new Logger();
        _exceptionHandler = new ExceptionHandler(_logger);
        _fastenerRepository = new FastenerRepository();
        _threadedFasteningModel = new ThreadedFasteningModel(new RectangularArray());
        _inputJig = new InputJig();
        // The menu factory receives this entity, so the menu built in OnEdit works against this
        // instance.
        _consoleMenuFactory = new ConsoleMenuFactory(_inputJig, this);
        _image = new McCxImage();
    }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public KmThreadedFasteningInstance() : this(0)
    {
    }

    public ThreadedFasteningArrayType ThreadedFasteningArrayType
    {
        get => _threadedFasteningArrayType;
        // Every public property setter goes through SetValue, so assigning an equal value neither
        // marks the entity modified nor triggers Update.
        set => SetValue(value, ref _threadedFasteningArrayType);
    }

    public double Rotation
    {
        get => _rotation;
        set => SetValue(value, ref _rotation);
    }

    public int HorizontalQuantity
    {
        get => _horizontalQuantity;
        set => SetValue(value, ref _horizontalQuantity);
    }

    public int VerticalQuantity
    {
        get => _verticalQuantity;
        set => SetValue(value, ref _verticalQuantity);
    }

    public double StepHorizontal
    {
        get => _stepHorizontal;
        set => SetValue(value, ref _stepHorizontal);
    }

    public double StepVertical
    {
        get => _stepVertical;
        set => SetValue(value, ref _stepVertical);
    }

    public double HorizontalOffset
    {
        get => _horizontalOffset;
        set => SetValue(value, ref _horizontalOffset);
    }

    public double VerticalOffset
    {
        get => _verticalOffset;
        set => SetValue(value, ref _verticalOffset);
    }

    public double PlaneOffset
    {
        get => _planeOffset;
        set => SetValue(value, ref _planeOffset);
    }

    /// <summary>
    /// A new Command is created on each read. It is exposed to the property panel as the "selector"
    /// item.
    /// </summary>
    public ICommand SelectorRunCommand => new Command(_ => RunSelector());

    /// <summary>
    /// Метод для выбора плоскости и точки вставки
    /// </summary>
    public void RunSelector()
    {
        var selector = new ObjectSelector
        {
            Title = "Укажите точку на плоскости для вставки",
            GeometryType = EntityGeomType.kSurfaceEntities
        };

        // The mouse-move handler gives a live preview by updating the face and offset and
        // redrawing. It does not register a reactor, so hovering alone creates no dependency.
        selector.MouseMove += (_, e) =>
        {
            TryModify();
            _faceId = e.FaceId;
            var entityGeometry = Mc3D.Service.GetFEVGeometry(_faceId);
            // Example: plane origin (100,0,0) and pick point (130,20,0) give a displacement of
            // (30,20,0).
            _displacementOrigin = e.Point - entityGeometry.Plane.Origin;
            DbEntity.Update();
        };

        selector.Select += (_, e) =>
        {
            TryModify();
            _faceId = e.FaceId;
            // Only a confirmed pick subscribes this entity as a persistent reactor of the face's
            // host feature or parent. OnPersistentReactor is then called when that host changes.
            _faceId.HostFeatureOrParentId.AddReactor(base.ID, true);
            var entityGeometry = Mc3D.Service.GetFEVGeometry(_faceId);
            _displacementOrigin = e.Point - entityGeometry.Plane.Origin;
            DbEntity.Update();
        };

        selector.Start();
    }

    public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
    {
        // Setting exclusive to true asks the host to show only these properties.
        exclusive = true;
        // Menu numbers order the items. The enum property is offered every value of its enum type,
        // and nameof keeps each binding tied to its C# property.
        _properties ??= new List<McDynamicProperty>
        {
            ValueProperty.CreateWithDefaultConverter(new MenuItemInfo(10, "quantityVertical"), this,
               nameof(VerticalQuantity)),
            ValueProperty.CreateWithDefaultConverter(new MenuItemInfo(20, "quantityHorizontal"), this,
                nameof(HorizontalQuantity)),
            ValueProperty.CreateWithDefaultConverter(new MenuItemInfo(30, "ThreadedFasteningArrayType"), this,
                nameof(ThreadedFasteningArrayType), Enum.GetValues(ThreadedFasteningArrayType.GetType()).Cast<object>()),
            ValueProperty.CreateWithDefaultConverter(new MenuItemInfo(40, "rotation"), this, nameof(Rotation)),
            ValueProperty.CreateWithDefaultConverter(new MenuItemInfo(50, "stepVertical"), this,
                nameof(StepVertical)),
            ValueProperty.CreateWithDefaultConverter(new MenuItemInfo(60, "stepHorizontal"), this,
                nameof(StepHorizontal)),
            ValueProperty.CreateWithDefaultConverter(new MenuItemInfo(70, "offsetVertical"), this, nameof(VerticalOffset)),
            ValueProperty.CreateWithDefaultConverter(new MenuItemInfo(80, "offsetHorizontal"), this,
                nameof(HorizontalOffset)),
            ValueProperty.CreateWithDefaultConverter(new MenuItemInfo(90, "planeOffset"), this, nameof(PlaneOffset)),
            new CommandProperty(new MenuItemInfo(900, "selector"), this, nameof(SelectorRunCommand))
        };
        return _properties;
    }

    /// <inheritdoc cref="GetProperties"/>
    McDynamicProperty IMcDynamicProperties.GetProperty(string name)
    {
        // Single throws when no property or more than one property has the requested name.
        return GetProperties(out _).Single(x => x.Name == name);
    }

    public override void OnDraw(GeometryBuilder dc)
    {
        _exceptionHandler.Handle(() =>
        {
            dc.Clear();
            dc.Is3d = true;
            foreach (var matrix in _threadedFasteningModel.GetMatrices())
            {
                // The image is moved into place for one copy, drawn, then moved back with the
                // inverse matrix. Without the inverse the shifts would accumulate across copies
                // and redraws. A 3 by 2 grid draws six images.
                _image.Transform(matrix);
                dc.Draw3dImage(_image);
                _image.Transform(matrix.Inverse());
            }
        });
    }

    /// <summary>
    /// Привязка к плоскости рисования.
    /// </summary>
    /// <param name="tfm"><inheritdoc/></param>
    /// <returns><inheritdoc/></returns>
    public override bool GetECS(out Matrix3d tfm)
    {
        // The grid matrices are plain translations in the entity's own coordinate system. This ECS
        // carries the face origin, offset and rotation.
        tfm = _threadedFasteningModel.GetECS();
        return true;
    }

    /// <summary>
    /// Parameterless form used by SetValue, the selector handlers and the reactor. It returns true
    /// whatever the base call does.
    /// </summary>
    public bool TryModify()
    {
        base.TryModify(0);
        return true;
    }

    public override hresult OnUpdate()
    {
        return _exceptionHandler.Handle(() =>
        {
            // A fresh array is built from the fields on every update. Its setters replace zero or
            // negative counts and steps with 1, so HorizontalQuantity 0 draws one column.
            _threadedFasteningModel.ThreadedFastenerArray = new RectangularArray
            {
                HorizontalQuantity = _horizontalQuantity, VerticalQuantity = _verticalQuantity, StepDistanceHorizontal = _stepHorizontal, StepDistanceVertical = _stepVertical
            };

            // Stores the host's ECS as it is now, so the reactor later reacts only to changes made
            // after this update.
            _faceId.HostFeatureOrParentId.TryGetECS(out _faceHostEcs);
            var entityGeometry = Mc3D.Service.GetFEVGeometry(_faceId);

            // The plane origin is re-read on every update. If the face origin moves from (100,0,0)
            // to (100,0,50), a displacement of (30,20,0) puts the insertion point at (130,20,50).
            var origin = entityGeometry.Plane.Origin + _displacementOrigin;
            _threadedFasteningModel.OriginTransform = Utils.CreateMatrixFrom(origin, entityGeometry.Plane.Normal);
            _threadedFasteningModel.Rotation = _rotation;
            // The offsets are given in the frame built from the face origin and normal.
            // PlaneOffset becomes the Z component, along the normal axis of that frame.
            _threadedFasteningModel.Offset = new Vector3d(HorizontalOffset, VerticalOffset, PlaneOffset);
            
            return hresult.s_Ok;
        });
    }
    
    public override hresult OnEdit()
    {
        // Without a face there is nothing to place against, so face selection runs first. The
        // overload below still refuses to run the menu if no face was set.
        if (_faceId.IsNull)
        {
            RunSelector();
        }

        return OnEdit(default(Point3d), default(EditFlags));
    }

    public override hresult OnEdit(Point3d pnt, EditFlags lFlag)
    {
        return _exceptionHandler.Handle(() =>
        {
            // The undo point covers every change made by the console menu. The using declaration
            // disposes it on every exit path.
            using var undo = new McUndoPoint();
            undo.Start();
            if (_faceId.IsNull)
            {
                // Rolls back and returns s_False when no face is set, so an unplaced entity is not
                // edited.
                undo.Undo();
                return hresult.s_False;
            }

            var result = _consoleMenuFactory.Create().Run();
            
            // Menu changes are kept only when the menu reports true. Any other result undoes them.
            if (result.Value)
            {
                undo.Stop();
                return hresult.s_Ok;
            }
            undo.Undo();
            return hresult.s_False;
        });
    }

    public override hresult PlaceObject()
    {
        return _exceptionHandler.Handle(() =>
        {
            // A non-null document ID means the entity is already placed, so placement returns
            // s_False without loading the bolt again.
            if (!DbEntity.DocumentID.IsNull)
            {
                return hresult.s_False;
            }

            if (!McObjectManager.Add2Document(DbEntity))
            {
                return hresult.e_Fail;
            }

            // The repository throws when the bolt or its image cannot be read. The exception
            // handler wrapping this lambda receives that exception.
            var fastener = _fastenerRepository.GetById(DefaultBoltId);
            _image = fastener.Image;
            _diameterBolt = fastener.Diameter;
            // Zero steps default to twice the bolt diameter. Example: diameter 16 gives 32 between
            // neighbours in each direction. Non-zero steps already set are kept.
            if (_stepHorizontal == 0)
            {
                _stepHorizontal = _diameterBolt * 2;
            }

            if (_stepVertical == 0)
            {
                _stepVertical = _diameterBolt * 2;
            }

            return hresult.s_Ok;
        });
    }

    public override void OnPersistentReactor(McDbObject dbObject, bool erased)
    {
        _exceptionHandler.Handle(() =>
        {
            base.OnPersistentReactor(dbObject, erased);
            // TryModify runs only when the host's ECS can be read and differs from the stored one.
            // Storing the new ECS stops the same change from being handled twice.
            if (_faceId.HostFeatureOrParentId.TryGetECS(out var hostEcs) && hostEcs != _faceHostEcs)
            {
                TryModify();
                _faceHostEcs = hostEcs;
            }
        });
    }

    /// <summary>
    /// The face is the only dependency reported, even while _faceId is still null.
    /// </summary>
    public override List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId, bool RigidGeomDependsOnly)
    {
        return new List<McObjectId> { _faceId };
    }

    /// <summary>
    /// Writes format version 1, subversion 3. The order of values here must match read exactly,
    /// because read takes them back by position.
    /// </summary>
    public override hresult write(McStream stream)
    {
        if (!stream.WriteVersionBlockStart(1, 3))
        {
            return hresult.e_Fail;
        }

        if (base.write(stream).IsFailure())
        {
            return hresult.e_Fail;
        }

        if (!stream.PutDouble(_rotation)) //Version 0
        {
            return hresult.e_Fail;
        }

        if (!stream.PutInt(_horizontalQuantity))
        {
            return hresult.e_Fail;
        }

        if (!stream.PutInt(_verticalQuantity))
        {
            return hresult.e_Fail;
        }

        if (!stream.PutDouble(_stepHorizontal))
        {
            return hresult.e_Fail;
        }

        if (!stream.PutDouble(_stepVertical))
        {
            return hresult.e_Fail;
        }

        if (!stream.PutDouble(_horizontalOffset))
        {
            return hresult.e_Fail;
        }

        if (!stream.PutDouble(_verticalOffset))
        {
            return hresult.e_Fail;
        }

        if (!stream.PutEnumerable(_threadedFasteningArrayType))
        {
            return hresult.e_Fail;
        }

        if (!stream.PutId(_faceId))
        {
            return hresult.e_Fail;
        }

        // The stored point is always zero here. read loads it as the displacement for subversion 1
        // and later, and for subversion 3 the vector read afterwards replaces it.
        if (!stream.PutPoint(default(Point3d))) //Version 1 this point is 0,0,0
        {
            return hresult.e_Fail;
        }

        if (!stream.PutDouble(_planeOffset))
        {
            return hresult.e_Fail;
        }

        if (!stream.PutVector(_displacementOrigin))
        {
            return hresult.e_Fail;
        }

        if (!stream.PutMatrix(_faceHostEcs))
        {
            return hresult.e_Fail;
        }

        // The image is serialized inside the same version block, so a reload does not need the
        // fastener database to draw.
        if (_image.write(stream).IsFailure())
        {
            return hresult.e_Fail;
        }

        if (!stream.WriteVersionBlockEnd())
        {
            return hresult.e_Fail;
        }

        return hresult.s_Ok;
    }

    public override hresult read(McStream stream)
    {
        if (!stream.ReadVersionBlockStart(out var version, out var subversion))
        {
            return hresult.e_Fail;
        }

        // Only version 1 is accepted. Any other version fails before the base data is read.
        if (version != 1)
        {
            return hresult.e_Fail;
        }

        if (base.read(stream).IsFailure())
        {
            return hresult.e_Fail;
        }

        if (!stream.GetDouble(out _rotation))
        {
            return hresult.e_Fail;
        }

        if (!stream.GetInt(out _horizontalQuantity))
        {
            return hresult.e_Fail;
        }

        if (!stream.GetInt(out _verticalQuantity))
        {
            return hresult.e_Fail;
        }

        if (!stream.GetDouble(out _stepHorizontal))
        {
            return hresult.e_Fail;
        }

        if (!stream.GetDouble(out _stepVertical))
        {
            return hresult.e_Fail;
        }

        if (!stream.GetDouble(out _horizontalOffset))
        {
            return hresult.e_Fail;
        }

        if (!stream.GetDouble(out _verticalOffset))
        {
            return hresult.e_Fail;
        }

        if (!stream.GetEnumerable(ref _threadedFasteningArrayType))
        {
            return hresult.e_Fail;
        }

        if (!stream.GetId(ref _faceId))
        {
            return hresult.e_Fail;
        }

        var displacementPoint = default(Point3d);
        // Each later subversion adds fields at the end. Data with subversion 2 restores the point
        // and plane offset, but _faceHostEcs and _image keep the values they had before read.
        if (subversion > 0)
        {
            if (!stream.GetPoint(ref displacementPoint))
            {
                return hresult.e_Fail;
            }

            _displacementOrigin = displacementPoint.GetAsVector();
        }

        if (subversion > 1)
        {
            if (!stream.GetDouble(out _planeOffset))
            {
                return hresult.e_Fail;
            }
        }

        if (subversion > 2)
        {
            // This vector overwrites the displacement taken from the zero point above, so
            // subversion 3 data uses the real stored displacement.
            if (!stream.GetVector(ref _displacementOrigin))
            {
                return hresult.e_Fail;
            }

            if (!stream.GetMatrix(ref _faceHostEcs))
            {
                return hresult.e_Fail;
            }

            if (_image.read(stream).IsFailure())
            {
                return hresult.e_Fail;
            }
        }

        if (!stream.ReadVersionBlockEnd())
        {
            return hresult.e_Fail;
        }

        return hresult.s_Ok;
    }

    /// <summary>
    /// Compares with Equals and does nothing on an equal value. Otherwise it requests modification,
    /// assigns the new value and calls Update so OnUpdate and a redraw follow.
    /// </summary>
    private void SetValue<T>(T source, ref T destination)
    {
        if (!destination.Equals(source))
        {
            if (!TryModify())
            {
                _logger.LogWarning("Ошибка выполнения метода \"TryModify()\"");
            }

            destination = source;
            DbEntity.Update();
        }
    }
}
