/*
 * Wraps the IFC project entity as the root of the spatial tree, from which sites and buildings are
 * listed and created. The public constructor names the project, initializes it with SI units and
 * sets the given precision on its geometric representation contexts. Property setters bracket each
 * native edit with StartObjectChange and FinishObjectChange, and skip the edit when the value
 * would not change. Precision, units and true north are read from the native project's contexts,
 * with fallbacks when a context or value is absent.
 */
using McUnits;
using Pelvira;
using Pelvira.Geometry;
using LorreVan.Collections;
using LorreVan.Internal;
using LorreVan.Units;
using System;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;

namespace LorreVan
{
    public class Project : BaseObject, ISiteOwner, IBuildingOwner
    {
        /// <summary>
        /// Built lazily by DefaultUnits and reused for every later access.
        /// </summary>
        private UnitCollection _unitCollection;

        internal Project(Model model, IIfcProject project) : base(model, project) { }

        public Project(Model model, string name, double precision = 0.0001, string description = null)
            : base(model)
        {
            try
            {
                // The null check runs inside the try, so FinishObjectChange still runs before the
                // exception leaves the constructor.
                if (name is null)
                {
                    throw new ArgumentNullException(nameof(name), "Нельзя создать проект без названия.");
                }
                Name = name;

                if (description is not null)
                {
                    Description = description;
                }
                // Initialize runs before the loop, so the loop sees the representation contexts
                // present after initialization. Every geometric context then gets the requested
                // precision.
                Native.Initialize(ProjectUnits.SIUnitsUK);
                foreach (var context in Native.RepresentationContexts)
                {
                    if (context is IIfcGeometricRepresentationContext geomContext)
                    {
                        geomContext.Precision = precision;
                    }
                }
            }
            finally
            {
                FinishObjectChange();
            }
        }

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.Project(ifc => { });
        }

        public UnitCollection DefaultUnits => _unitCollection ??= new UnitCollection(Model, Native.UnitsInContext);

        public double Precision
        {
            get
            {
                // The plan context wins. The model context is read only when no plan context
                // exists. 1e-05 is used when the chosen context has no precision or when neither
                // context exists.
                var precision = default(double?);
                var planCtx = Native.PlanContext();
                if (planCtx is not null)
                {
                    if (planCtx.Precision.HasValue)
                    {
                        precision = planCtx.Precision.Value;
                    }
                    else
                    {
                        precision = 1e-05;
                    }
                }
                var modelCtx = Native.ModelContext();
                if (modelCtx is not null && precision is null)
                {
                    if (modelCtx.Precision.HasValue)
                    {
                        precision = modelCtx.Precision.Value;
                    }
                    else
                    {
                        precision = 1e-05;
                    }
                }
                if (precision is null)
                {
                    precision = 1e-05;
                }
                // The result is a hundred times the context precision: a stored 0.0001 gives 0.01,
                // and the 1e-05 fallback gives 0.001.
                return precision.Value * 100;
            }
        }

        internal IIfcProject Native => _NativeIfcObject as IIfcProject;

        /// <summary>
        /// Расширенное имя проекта
        /// </summary>
        public string LongName
        {
            get => Native.LongName;
            set
            {
                // Replacing a null or empty value with another null or empty value is ignored, so
                // no change is recorded for it.
                if (string.IsNullOrEmpty(Native.LongName) && string.IsNullOrEmpty(value))
                {
                    return;
                }
                StartObjectChange(nameof(LongName));
                try
                {
                    Native.LongName = value;
                }
                finally
                {
                    FinishObjectChange();
                }
            }
        }

        /// <summary>
        /// Фаза реализации проекта
        /// </summary>
        public string Phase
        {
            get => Native.Phase;
            set
            {
                if (string.IsNullOrEmpty(Native.Phase) && string.IsNullOrEmpty(value))
                {
                    return;
                }
                StartObjectChange("Project.Phase");
                try
                {
                    Native.Phase = value;
                }
                finally
                {
                    FinishObjectChange();
                }
            }
        }

        /// <summary>
        /// Направление на Геодезический север для этого контекста
        /// </summary>
        public Vector3d ModelTrueNorth
        {
            get
            {
                var defNorth = Vector3d.YAxis;
                var ctx = Native.ModelContext();
                if (ctx is null) return defNorth;
                // With no model context the Y axis is returned; the same axis is also passed to
                // ConvertToMc as its default argument.
                return GeometryConverter.ConvertToMc(ctx.TrueNorth, defNorth);
            }
            set
            {
                // An equal value returns before any change is started. If no model context exists,
                // the change is still opened and closed, but nothing is written.
                if (ModelTrueNorth.IsEqualTo(value))
                {
                    return;
                }
                StartObjectChange("Project.TrueNorth");
                try
                {
                    var ctx = Native.ModelContext();
                    if (ctx is not null)
                        ctx.TrueNorth = IfcCreator.Direction(Model, value, false);
                }
                finally
                {
                    FinishObjectChange();
                }
            }
        }

        /// <summary>
        /// A new collection wrapper is built on every access, unlike DefaultUnits, which is cached.
        /// </summary>
        public SiteCollection Sites => new(this);

        System.Collections.Generic.IEnumerable<Site> ISiteOwner.Sites => Sites;

        public Site CreateSite() => Sites.Add(null, null);

        public global::System.Collections.Generic.IEnumerable<Building> Buildings => new LorreVanCollection<Building, Project>(this);

        /// <summary>
        /// Unlike CreateSite, the building is constructed directly with this project as parent
        /// rather than through a collection's Add.
        /// </summary>
        public Building CreateBuilding() => new(this, null);
    }
}
