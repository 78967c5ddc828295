using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture {
    /// <summary>
    /// Общие настройки проекта.
    /// </summary>
    internal class ProjectOptionsNode : ArchNodeBase {
        /// <summary>
        /// Конструктор созданного ранее узла.
        /// </summary>
        /// <param name="nodeStorage">Хранилище данных узла.</param>
        public ProjectOptionsNode(INodeStorage nodeStorage) : base(nodeStorage) {
        }

        /// <summary>
        /// Конструктор нового узла.
        /// </summary>
        /// <param name="parent">Решение, которому принадлежат настройки.</param>
        public ProjectOptionsNode(SolutionNode parent) : base(parent) {
        }

        /// <summary>
        /// Separator used when levels are joined into one string. It defaults to "; " until a value
        /// is stored.
        /// </summary>
        public string LevelsStringSeparator {
            // The default applies only while no value is stored, so existing documents keep
            // whatever separator they saved.
            get { return GetProperty("LevelsSeparator", "; "); }
            set { SetProperty("LevelsSeparator", value); }
        }
    }
}
