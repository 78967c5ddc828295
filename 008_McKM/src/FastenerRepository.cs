/*
 * Builds a Fastener from a parametric database object looked up by element id. It fails with
 * InvalidOperationException when either the object or its image cannot be obtained.
 */
using System;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;

namespace McKM
{
    internal class FastenerRepository
    {
        public Fastener GetById(long id)
        {
            // The element id is wrapped in a McParametricObjectRef and read through the detailed
            // parametric cache.
            var ocParametricObject = McParametricDetailedCache.Get(new McParametricObjectRef(true) { m_ElementID = id }, true);
            if (ocParametricObject == null)
            {
                throw new InvalidOperationException("Не удалось получить параметрический объект");
            }
            //ВАЖНО! без этого метода при вызове image.GetAsRect возникает критическая ошибка
            ocParametricObject.DbEntity.AddToCurrentDocument();
            ocParametricObject.DbEntity.Update();
            // The diameter is the numeric value of the object's public parameter "dr". The image
            // is requested for the same object's ID.
            var diameter = ocParametricObject.Public["dr"].AsNumber;
            var image = McNativeGate.GetImageForObject(ocParametricObject.ID, false);
            if (image == null)
            {
                throw new InvalidOperationException("Не удалось получить графику с объекта");
            }

            var fastener = new Fastener(diameter, image);
            return fastener;
        }
    }
}
