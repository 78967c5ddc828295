using Pelvira.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.ModelGeometry.Scene;

namespace LorreVan
{
   using Internal;
   using Architecture;

   /// <summary>
   ///    Базовый класс архитектурных элементов.
   /// </summary>
   public abstract class MaterialElement: Element
   {
      /// <summary>
      ///    Инициализирует новый экземпляр класса <see cref="MaterialElement"/> для представления
      ///    существующего в проекте элемента.
      /// </summary>
      /// <param name="model">
      ///    Проект, к которому относится элемент.
      /// </param>
      /// <param name="ifc">
      ///    Соответствующий сущности объект IFC.
      /// </param>
      protected MaterialElement(Model? model, IIfcElement? ifc) :
         base(model, ifc)
      {
      }

      /// <summary>
      ///    Инициализирует новый экземпляр класса <see cref="MaterialElement"/> для создания элемента.
      /// </summary>
      /// <param name="model">
      ///    Проект, к которому относится создаваемый элемент.
      /// </param>
      protected MaterialElement(Model? model) :
         base(model)
      {
      }

      /// <summary>
      ///    Инициализирует новый экземпляр класса <see cref="MaterialElement"/> для создания элемента.
      /// </summary>
      /// <param name="model">Проект, к которому относится создаваемый элемент.</param>
      /// <param name="location">Геометрия создаваемого элемента.</param>
      /// <param name="parent">
      ///    Владелец создаваемого объекта.
      /// </param>
      protected MaterialElement(Model? model, Location location, MeasurableObject? parent) :
         base(model, location, parent)
      {
      }

      /// <summary>
      ///    Инициализирует новый экземпляр класса <see cref="MaterialElement"/> для создания элемента.
      /// </summary>
      /// <param name="model">Проект, к которому относится создаваемый элемент.</param>
      /// <param name="location">Геометрия создаваемого элемента.</param>
      /// <param name="parent">
      ///    Владелец создаваемого объекта.
      /// </param>
      /// <param name="template">
      ///    Тип элемента, используемый как шаблон создаваемого объекта.
      /// </param>
      protected MaterialElement(Model? model, Location location, MeasurableObject? parent, ProductType? template) :
         this(model, location, parent)
      {
         // If applying the template fails, the object change is cancelled before the exception is
         // rethrown.
         try
         {
            SetTemplate(template);
         }
         catch(Exception)
         {
            CancelObjectChange();
            throw;
         }
      }

      /// <summary>
      ///    Возвращает сущность продукта.
      /// </summary>
      internal new IIfcElement? Native => _NativeIfcObject as IIfcElement;

      /// <summary>
      /// Возвращает или задает шаблон создаваемого элемента (тип элемента).
      /// </summary>
      /// <value>
      /// Тип создаваемого элемента, содержащий общие для объектов такого типа
      /// свойства, параметры и т.д.
      /// </value>
      /// <remarks>Может быть равным null.</remarks>
      new private IIfcTypeObject? Template => base.Template;

      /// <summary>
      ///    Инициализирует сущность типа продукта.
      /// </summary>
      /// <param name="model">
      ///    Проект, к которому относится объект.
      /// </param>
      /// <param name="ifc">
      ///    Сущность типа продукта.
      /// </param>
      /// <param name="type">
      ///    Тип продукта.
      /// </param>
      protected static void IfcInitProduct(Model model, IIfcProduct ifc, ProductType? type)
      {
         if(type != null)
         {
            model.RelationHelper.SetDefiningType(ifc, type.Native);

            // Each representation map of the type gets its own mapped representation, so the
            // product shows the type's geometry; with no maps the product keeps its representation
            // unchanged.
            var repMaps = type.Native.RepresentationMaps;
            if(repMaps != null && repMaps.Count > 0)
            {
               ifc.Representation = IfcCreator.ProductDefinitionShape(model);
               foreach(var repMap in repMaps)
               {
                  // A null argument is passed for the transformation operator, giving each mapped
                  // item its own operator.
                  var op = IfcCreator.CartesianTransformationOperator3D(model, null);
                  ifc.Representation!.Representations.Add(IfcCreator.CreateMapRepresentation(model, IfcCreator.MappedItem(model, op, repMap)));
               }
            }
         }
      }

      /// <summary>
      /// Возвращает материалы, связанные с элементом, и информацию об этих связях.
      /// </summary>
      /// <value>
      /// Материалы, связанные с элементом, вместе с информацией об этих связях.
      /// </value>
      public MaterialCollection Materials
      {
         get
         {
            IIfcMaterialSelect? mat = null;
            // The type's material is read first and serves as the default; the element's own
            // material below replaces it only in the cases listed.
            if(Template != null)
            {
               mat = Model.RelationHelper.HasAssociatedMaterial(Template);
            }

            IIfcMaterialSelect? m = Model.RelationHelper.HasAssociatedMaterial(Native!);
            if(m != null)
            {
               if(mat == null)
               {
                  mat = m;
               }
               else
               {
                  // A layer-set usage on the element wins only over a layer-set usage on the type;
                  // over any other kind of type material the type's value is kept.
                  if(m is IIfcMaterialLayerSetUsage && mat is IIfcMaterialLayerSetUsage)
                  {
                     mat = m;
                  }
                  else if(m is IIfcMaterial)
                  {
                     if(mat is IIfcMaterial)
                     {
                        mat = m;
                     }
                  }
                  else if(m is IIfcMaterialList)
                  {
                     // A material list on the element replaces a single material or a list, but
                     // not a layer-set usage or any other kind from the type.
                     if(mat is IIfcMaterial || mat is IIfcMaterialList)
                     {
                        mat = m;
                     }
                  }
                  else
                  {
                     // Any other material kind on the element always overrides whatever the type
                     // supplies.
                     mat = m;
                  }
               }
            }

            // When neither the element nor its type has a material, mat is null here and Create
            // receives null.
            return MaterialCollection.Create(mat, Model);
         }
      }

      /// <summary>
      /// Возвращает проем, заполненный элементом, или null, если таковых нет.
      /// </summary>
      public Opening? FilledOpening
      {
         get
         {
            var ifc = Model.RelationHelper.GetFilledVoid(this);
            return ifc == null ? null : Model.Objects<Opening>(ifc);
         }
      }

      /// <summary>
      /// Возвращает модифицированный элемент или null, если таковых нет.
      /// </summary>
      /// <returns>
      /// Модифицированный элемент или null.
      /// </returns>
      public override MaterialElement? ModifiedBuildingElement
      {
         get
         {
            var ifc = Model.RelationHelper.GetFilledElement(this);
            return ifc == null ? null : Model.Objects<MaterialElement>(ifc);
         }
      }

      /// <summary>
      ///    Возвращает модификаторы элемента.
      /// </summary>
      public IEnumerable<ElementModifier> Modifiers
      {
         get
         {
            // A new list is built on every read, so each call creates fresh wrapper objects for
            // the same IFC entities.
            var it = new List<ElementModifier>();
            foreach(var relationToOpenings in Native!.HasOpenings)
            {
               // The cast assumes every related opening element is an IIfcOpeningElement; any
               // other kind throws InvalidCastException.
               var ifc = (IIfcOpeningElement)relationToOpenings.RelatedOpeningElement;
               ElementModifier? op = null;
               // ObjectType decides the modifier kind, compared case-insensitively with the
               // invariant culture so that "Recess" and "RECESS" match alike.
               if(ifc.ObjectType != null && !String.IsNullOrEmpty(ifc.ObjectType.Value.ToString()))
               {
                  // A non-empty ObjectType other than "opening" or "recess" yields no modifier, so
                  // that opening is left out of the result.
                  if("opening" == ifc.ObjectType.Value.ToString().ToLower(CultureInfo.InvariantCulture))
                  {
                     op = new Opening(Model, ifc);
                  }
                  else if("recess" == ifc.ObjectType.Value.ToString().ToLower(CultureInfo.InvariantCulture))
                  {
                     op = new Concave(Model, ifc);
                  }
               }
               else
               {
                  // An opening with no ObjectType, or an empty one, is treated as a plain opening.
                  op = new Opening(Model, ifc);
               }
               if(op != null)
               {
                  it.Add(op);
               }
            }

            // Projections are appended after all openings and recesses, so callers see subtractive
            // modifiers first.
            foreach(var rel in Native.HasProjections)
            {
               var ifc = (IIfcProjectionElement)rel.RelatedFeatureElement;
               var op = new Convex(Model, ifc);
               it.Add(op);
            }

            return it;
         }
      }

      /// <summary>
      ///    Устанавливает шаблон объекта.
      /// </summary>
      /// <param name="template">
      ///    Тип элемента, устанавливаемый как шаблон данного объекта. Может быть равным <see lang="null"/>.
      /// </param>
      protected void SetTemplate(ProductType? template)
      {
         // A null template is a no-op: no change is started and the element keeps its current
         // type.
         if(template != null)
         {
            try
            {
               // The defining-type link and the templated representation are applied inside one
               // object change, so a failure in either cancels both.
               StartObjectChange("SetTemplate");
               Model.RelationHelper.SetDefiningType(Native!, template.Native);
               SetTemplatedRepresentation(template);
            }
            catch(Exception)
            {
               CancelObjectChange();
               throw;
            }
            finally
            {
               // FinishObjectChange runs on every path, including after CancelObjectChange when an
               // exception was thrown.
               FinishObjectChange();
            }
         }
      }

      protected override void DeleteCore()
      {
         // Modifiers are deleted before the element itself, while Native and its opening and
         // projection relations can still be read.
         foreach(var item in Modifiers)
         {
            item.Delete();
         }

         base.DeleteCore();

      }
   }
}
