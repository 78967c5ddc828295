/*
 * Root node for a whole document, holding the solution version, the property-name localizer, the
 * project options and the projects. The version is stored as two separate integer properties.
 * CreateDefaultNodes adds the localizer and the options when either is missing. ClearContent
 * erases only the projects and leaves those two nodes in place.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture {
    /// <summary>
    /// Решение. Относится ко всему документу.
    /// </summary>
    internal class SolutionNode : ArchNodeBase {
        /// <summary>
        /// Конструктор созданного ранее узла.
        /// </summary>
        /// <param name="nodeStorage">Хранилище данных узла.</param>
        public SolutionNode(INodeStorage nodeStorage) : base(nodeStorage) {
        }

        /// <summary>
        /// Версия решения.
        /// </summary>
        public ArchVersion Version {
            get {
                // Defaults of 1 and 0 make a solution with no stored version read as 1.0.
                int major = GetProperty<int>("MajorVersion", 1);
                int minor = GetProperty<int>("MinorVersion", 0);
                return new ArchVersion(major, minor);
            }
            // Major and minor are written as two separate properties, matching how the getter
            // reads them back.
            set {
                SetProperty("MajorVersion", value.Major);
                SetProperty("MinorVersion", value.Minor);
            }
        }

        internal PropertyNameLocalizerNode PropertyNamesLocalizer {
            // Null until CreateDefaultNodes has created the localizer.
            get { return GetChildren<PropertyNameLocalizerNode>(false).FirstOrDefault(); }
        }

        public ProjectOptionsNode Options {
            get { return GetChildren<ProjectOptionsNode>(false).FirstOrDefault(); }
        }

        public IEnumerable<ProjectNode> Projects {
            get { return GetChildren<ProjectNode>(false); }
        }

        /// <summary>
        /// Удалить все проекты решения.
        /// </summary>
        /// <remarks>Узлы PropertyNameLocalizerNode и ProjectOptionsNode не удаляются.</remarks>
        public void ClearContent() {
            foreach(var project in Projects) {
                project.Erase();
            }
        }

        /// <summary>
        /// Does nothing for null and only creates nodes that are missing, so calling it again on a
        /// filled solution changes nothing.
        /// </summary>
        public static void CreateDefaultNodes(SolutionNode solutionNode) {
            if(solutionNode != null) {
                if(solutionNode.PropertyNamesLocalizer == null) {
                    new PropertyNameLocalizerNode(solutionNode);
                }
                if(solutionNode.Options == null) {
                    new ProjectOptionsNode(solutionNode);
                }
            }
        }
    }
}
