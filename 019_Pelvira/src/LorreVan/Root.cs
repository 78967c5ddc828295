/*
 * Base for all wrappers: it holds the owning model and the native IFC entity, and routes changes
 * through the model's begin, cancel and end transaction calls. A wrapper either wraps an existing
 * entity or creates a new one. To create one, the constructor opens a change, calls the abstract
 * CreateIfcEntity through model.New and fills in owner history. FinishObjectChange inspects the
 * call stack so that a change opened during a chain of constructors is not ended by the base
 * constructors along the way.
 */
using System;
using System.Diagnostics;
using System.Reflection;

using Xbim.Common;
using ifc = Xbim.Ifc4.Interfaces;
using LorreVan.Collections;

namespace LorreVan
{
    public abstract class Root
    {
        private Model _model;
        protected object _NativeIfcObject;

        /// <summary>
        /// Runs from the Root constructor before the derived constructor's body has run, so an
        /// override cannot rely on state that body sets.
        /// </summary>
        protected abstract IPersistEntity CreateIfcEntity(ifc.Create factory);

        internal Root(Model model, bool bCreateDbRecords)
        {
            _model = model;
            // Wrapping path: the model may be null, but a given model must be properly
            // initialized.
            if (!bCreateDbRecords)
            {
                if (model != null && !model.IsProperlyInitialized) throw new InvalidOperationException("Операция недопустима, так как LorreVan модель инициализирована не верно."); 
            }
            else
            {
                if (this.Model == null)
                    throw new ArgumentNullException("model", "При создании ifc-объекта необходимо указать модель, в которой он будет создан.");

                try
                {
                    StartObjectChange(string.Empty);

                    // On success the change opened above stays open here; it is left for a later
                    // FinishObjectChange.
                    _NativeIfcObject = model.New(CreateIfcEntity);
                    // An entity that is an IIfcRoot gets its owner history's user and application
                    // from the model defaults.
                    if (_NativeIfcObject is Xbim.Ifc4.Interfaces.IIfcRoot)
                    {
                        (_NativeIfcObject as Xbim.Ifc4.Interfaces.IIfcRoot).OwnerHistory.OwningUser = model.XBimModel.DefaultOwningUser;
                        (_NativeIfcObject as Xbim.Ifc4.Interfaces.IIfcRoot).OwnerHistory.OwningApplication = model.XBimModel.DefaultOwningApplication;
                    }
                }
                catch (System.Exception)
                {
                    CancelObjectChange();
                    throw;
                }
            }
        }
        /// <summary>
        /// Runs the validating path of the main constructor first, then stores the given entity;
        /// null is rejected.
        /// </summary>
        internal Root(Model model, object ifc) : this(model, false)
        {
            if (ifc == null)
                throw new ArgumentNullException("ifc", "Конструктору необходимо передать ifc-объект.");
            _NativeIfcObject = ifc;
        }

        public Model Model
        {
            get
            {
                return _model;
            }
            internal set
            {
                // The model can be set once; a second assignment throws.
                if (_model == null)
                    _model = value;
                else
                    throw new InvalidOperationException("Owner model should not be reset manually.");
            }
        }

        internal virtual object Native
        {
            get
            {
                return _NativeIfcObject;
            }
            set
            {
                // Like Model, the native entity can be assigned only once.
                if (_NativeIfcObject == null)
                    _NativeIfcObject = value;
                else
                    throw new InvalidOperationException("Native Ifc-object should not be reset manually.");
            }
        }
        public virtual string Name { get; internal set; }

        protected internal void StartObjectChange(string actionName = null)
        {
            _model.beginTransaction(actionName);
        }

        protected internal void CancelObjectChange()
        {
            // Cancel tolerates a null model, while Start and Finish call it directly.
            if(_model != null) _model.cancelTransaction();
        }

        /// <summary>
        /// Ends the change at once unless called from a constructor. Otherwise frame 2 is that
        /// constructor's caller, and the method returns without ending when the call comes from a
        /// base constructor in a chain. Example with runtime type C deriving from B deriving from
        /// Root: called in B's constructor, frame 2 is C's constructor, so it returns. Called in
        /// C's constructor, frame 2 is the code that ran new C(), so the change ends.
        /// </summary>
        protected internal void FinishObjectChange()
        {
            // если метод вызван не из конструктора, транзакция завершается сразу
            StackFrame caller = new StackFrame(1);
            if(!caller.GetMethod().IsConstructor)
            {
                _model.endTransaction(true);
                return;
            }

            // Поскольку вызов finish Object Change может производиться из базового конструктора, то необходимо дополнительная проверка для того, чтобы транзакция завершалась, только при вызове из производного класса
            MethodBase base_constr = new StackFrame(2).GetMethod();
            // Frame 2 is a constructor of the runtime type, so this call is in a base constructor
            // invoked by that constructor.
            if (base_constr.IsConstructor && base_constr.DeclaringType == this.GetType())
                return;
            // если данный объект является унаследованным классом от класса, в котором объявлен конструктор, из которого был вызван данный метод
            if(base_constr.IsConstructor && caller.GetMethod().DeclaringType != this.GetType() && this.GetType().IsSubclassOf(base_constr.DeclaringType))
                return;

            // Reached from the most derived constructor, or from a constructor not called by a
            // derived one.
            _model.endTransaction(true);
        }
    }
}
