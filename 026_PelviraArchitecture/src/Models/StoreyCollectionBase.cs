using System.Collections.Generic;

namespace Pelvira.Architecture.Models {
    /// <summary>
    /// Класс для формирования коллекции этажей.
    /// </summary>
    internal abstract class StoreyCollectionBase<TOwnerNode> : ChildrenCollectionBase<TOwnerNode, StandardStoreyNode>, IStoreyCollection where TOwnerNode : ArchNodeBase {
        /// <summary>
        /// Создать коллекцию этажей для здания.
        /// </summary>
        protected StoreyCollectionBase(TOwnerNode owner) : base(owner) {
        }

        #region IStoreyCollection Members

        /// <summary>
        /// Создать новый этаж.
        /// </summary>
        /// <param name="storeyName">Наименование нового этажа.</param>
        /// <param name="level">Уровень.</param>
        /// <returns>Новый этаж или null в случае ошибки.</returns>
        public StandardStoreyNode Create(string storeyName, LevelNode level) {
            // Wraps the single level in a one-element array. A null level is passed along as an
            // array that contains null.
            return Create(storeyName, new LevelNode[] { level });
        }

        /// <summary>
        /// Создать новый этаж.
        /// </summary>
        /// <param name="storeyName">Наименование нового этажа.</param>
        /// <param name="levels">Уровни.</param>
        /// <returns>Новый этаж или null в случае ошибки.</returns>
        public StandardStoreyNode Create(string storeyName, IEnumerable<LevelNode> levels) {
            // The name and levels are assigned only after the node exists. A failed creation
            // returns null and assigns nothing.
            var sNode = CreateCore();
            if(sNode == null) return null;
            sNode.Name = storeyName;
            // The levels are bound after the name is set, and the enumerable is passed to
            // SetLevels exactly as received.
            sNode.SetLevels(levels);
            return sNode;
        }
        #endregion
    }
}
