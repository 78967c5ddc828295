/*
 * Defines a closed set of six category singletons, each pairing a string key with a BIM interface
 * type, so categories are used as typed values instead of loose strings. A key becomes its
 * instance through an explicit cast and turns back into a key through an implicit one, which is
 * how categories are stored as project properties. Instances exist only in the static fields, so
 * reference equality works as value equality.
 */
using System;
using System.Collections.Generic;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Bim = Pelvira.Bim;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Категории объектов проекта, для которых могут быть созданы стили.
    /// </summary>
    /// <remarks> Типизировано для устранения опечаток, как при использовании обычных строковых литералов.</remarks>
	internal class StoreyObjectCategory
    {
		#region Static fields

		public static readonly StoreyObjectCategory Wall = new StoreyObjectCategory("wall", typeof(Bim.IWall));
		public static readonly StoreyObjectCategory Slab = new StoreyObjectCategory("slab", typeof(Bim.ISlab));
		public static readonly StoreyObjectCategory Roof = new StoreyObjectCategory("roof", typeof(Bim.IRoof));
		public static readonly StoreyObjectCategory Window = new StoreyObjectCategory("window", typeof(Bim.IWindow));
		public static readonly StoreyObjectCategory Door = new StoreyObjectCategory("door", typeof(Bim.IDoor));
		public static readonly StoreyObjectCategory Column = new StoreyObjectCategory("column", typeof(Bim.IColumn));

		#endregion

		#region Public Methods

		/// <summary>
		/// Matching is exact and case-sensitive. Any other key, including null, gives null rather
		/// than an exception, so callers must check the result, as StyleManagerStoreNode.Category
		/// does.
		/// </summary>
		public static explicit operator StoreyObjectCategory(string categoryKey)
		{
			switch (categoryKey)
			{
				case "wall": return Wall;
				case "slab": return Slab;
				case "roof": return Roof;
				case "door": return Door;
				case "window": return Window;
				case "column": return Column;
			}
			return null;
		}

		/// <summary>
		/// The field is read without a null check, so converting a null category throws
		/// NullReferenceException.
		/// </summary>
		public static implicit operator string(StoreyObjectCategory category)
		{
			return category._categoryKey;
		}

		#endregion

		#region Properties

		public static IEnumerable<StoreyObjectCategory> Categories
		{
			get
			{
				// A new list is built on each read, so a caller that changes it does not affect
				// the singletons.
				return new List<StoreyObjectCategory>
				{
					Wall,
					Slab,
					Roof,
					Window,
					Door,
					Column
				};
			}
		}

		public Type Type { get; private set; }

		#endregion
        #region Static methods

        /// <summary>
        /// Only walls, slabs and roofs count as layered. The check uses reference comparison, so a
        /// null argument returns false.
        /// </summary>
        public static bool IsLayeredObjectCategory(StoreyObjectCategory category)
        {
            return category == Wall || category == Slab || category == Roof;
        }

		#endregion

		#region Private Constructors

		/// <summary>
		/// The constructor is private, so the six static fields are the only instances.
		/// </summary>
		private StoreyObjectCategory(string categoryKey, Type type)
		{
			Type = type;
            _categoryKey = categoryKey;
		}

		#endregion

        #region Instance fields

		private readonly string _categoryKey;

		#endregion

        public override string ToString()
        {
            return _categoryKey;
        }
    }
}
