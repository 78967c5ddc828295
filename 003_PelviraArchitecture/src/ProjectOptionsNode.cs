/*
 * Stores project-wide options; LevelsStringSeparator is persisted under LevelsSeparator and reads
 * as a semicolon followed by a space until a value is set.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    internal class ProjectOptionsNode : ArchNodeBase
    {
        private const string LevelsSeparatorKey = "LevelsSeparator";

        public ProjectOptionsNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {
        }

        public ProjectOptionsNode(SolutionNode parent) : base(parent)
        {
        }

        public string LevelsStringSeparator
        {
            get { return GetPrjProperty<string>(LevelsSeparatorKey, "; ");}
            set { SetPrjProperty(LevelsSeparatorKey, value); }
        }
    }
}
