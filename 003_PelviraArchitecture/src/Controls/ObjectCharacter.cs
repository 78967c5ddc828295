using System;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Класс хранения информации об объекте МКАД для формы экспликации помещний
    /// </summary>
    public class ObjectCharacter:IDisposable
    {
        /// <summary>
        /// Свойства объекта. Представляет из себя упрощенное свойство полилинейного помещения.
        /// </summary>
        public McProperties prs;
        /// <summary>
        /// ID объекта МКАД. Используется для редактирования нумерации в экспликации, когда доступно нескользко нумераций.
        /// </summary>
        public McObjectId IDObj;
        /// <summary>
        /// Идентификатор привязки помещения(PlanningSpaceGUID)
        /// </summary>
        public Guid RoomGuid;

        /// <summary>
        /// Guards against a second call, so prs is disposed at most once.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Метод очистки неуправляемых ресурсов
        /// </summary>
        public void Dispose()
        {
            // Удаляем данные в текущем классе
            
            Dispose(true);
            // The only resource is already released, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        // Только деструктор(он же finalize).
        ~ObjectCharacter()
        {
            // Передаем false, что это уничтожение из финализатора.
            Dispose(false);
        }

        /// <summary>
        /// From the finalizer (disposing false) prs is left alone, because it may already be
        /// finalized. IDObj and RoomGuid are values and need no release.
        /// </summary>
        private void Dispose(bool disposing)
        {

            // A repeated call does nothing, including after the finalizer has run.
            if (!disposed)
            {
                //Освобождаем созданные ресурсы, если уничтожение происходит не из финализатора
                if (disposing && prs!=null)
                {
                    prs.Dispose();
                }
                disposed = true;

            }
        }
    }
}
