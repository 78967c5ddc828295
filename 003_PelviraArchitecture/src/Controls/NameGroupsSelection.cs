using System;
using System.Collections.Generic;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Класс группы помещений для экспликации. Представляет из себя название группы и список помещений данной группы. 
    /// </summary>
    public class NameGroupsSelection:IDisposable
    {
        /// <summary>
        /// Список объектов(как правило помещений) загружаемых в таблицу экспликации помещений
        /// </summary>
        public List<ObjectCharacter> properties = new List<ObjectCharacter>();
        /// <summary>
        /// Название группы помещений
        /// </summary>
        public string nameGroup;

        /// <summary>
        /// Guards against a second call, so the items in properties are disposed at most once.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Метод очистки неуправляемых ресурсов
        /// </summary>
        public void Dispose()
        {
            // Удаляем данные в текущем классе
            Dispose(true);
            // Dispose(true) has already released the items, so the finalizer is not needed and is
            // suppressed.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// disposing is true for an explicit Dispose call and false from the finalizer. Only the
        /// explicit call touches properties, because the listed objects may already have been
        /// finalized.
        /// </summary>
        private void Dispose(bool disposing)
        {

            if (!disposed)
            {
                
                //Освобождаем созданные ресурсы, если уничтожение происходит не из финализатора
                if (disposing)
                {
                    // A null list is skipped. A null entry inside the list would throw on the
                    // Dispose call below.
                    if (properties!=null)
                    {
                        foreach (ObjectCharacter object_character in properties)
                        {
                            // Each item releases its own prs. This group does not clear or replace
                            // the list afterwards.
                            object_character.Dispose();
                        }
                        
                    }
                }
                // The flag is set in both paths, so a later explicit Dispose after finalization
                // does nothing.
                disposed = true;

            }
        }
        // Только деструктор(он же finalize).
        ~NameGroupsSelection()
        {

            // Передаем false, что это уничтожение из финализатора.
            Dispose(false);
        }
    }
}
