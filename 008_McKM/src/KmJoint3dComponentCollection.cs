/*
 * Holds the root nodes of a joint's 3D component tree and searches that tree depth first.
 * Enumerate visits each root and then its children in pre-order and passes the depth, which starts
 * at zero. A callback that returns false stops the whole walk. Both GetComponent overloads,
 * GetComponents and GetQualifiers are built on Enumerate and collect their results in local
 * variables captured by their lambdas.
 */
using System;
using System.Collections.Generic;

using Pelvira;

namespace McKM
{
    //Коллекция 3d объектов в соединении.
    public class KmJoint3dComponentCollection
    {
        protected readonly List<KmJoint3dComponent> _rootComponents = new List<KmJoint3dComponent>();

        public KmJoint3dComponent this[int index]
        {
            get
            {
                if (index < 0 || index >= _rootComponents.Count) return null;
                return _rootComponents[index];
            }
        }

        public int RootComponentsCount { get { return _rootComponents.Count; } }

        //Перечисляет объекты в коллекции.
        //Перечислитель принимает два параметра: объект соединения и уровень, начиная с нуля.
        public bool Enumerate(Func<KmJoint3dComponent, int, bool> enumProc)
        {
            if (enumProc == null) return false;
            // The delegate is declared as null first so that the lambda can refer to itself and
            // recurse into the children.
            Func<KmJoint3dComponent, int, bool> enumComponents = null;
            enumComponents = (c, level) =>
            {
                if (!enumProc(c, level)) return false;
                int lvl = level + 1;
                // A false from any descendant is returned through every level, so it also skips
                // the remaining siblings and roots.
                for (int nc = c.ChildrenCount, i = 0; i < nc; i++) if (!enumComponents(c[i], lvl)) return false;
                return true;
            };
            // Returns false only when the callback stopped the walk, and true when every node was
            // visited.
            foreach (KmJoint3dComponent component in _rootComponents) if (!enumComponents(component, 0)) return false;
            return true;
        }

        public KmJoint3dComponent GetComponent(McObjectId objectId)
        {
            // A null id returns null at once without walking the tree.
            if (objectId.IsNull) return null;
            KmJoint3dComponent foundComponent = null;
            Enumerate((c, level) =>
            {
                if (c.ObjectId == objectId)
                {
                    foundComponent = c;
                    // Returning false stops at the first match in pre-order, so when ids are
                    // duplicated the node nearest the front of the walk wins.
                    return false;
                }
                return true;
            });
            return foundComponent;
        }

        public KmJoint3dComponent GetComponent(string qualifier)
        {
            if (String.IsNullOrEmpty(qualifier)) return null;
            KmJoint3dComponent foundComponent = null;
            Enumerate((c, level) =>
            {
                if (c.Qualifier == qualifier)
                {
                    foundComponent = c;
                    return false;
                }
                return true;
            });
            return foundComponent;
        }

        public int GetComponents(HashSet<KmJoint3dComponentClass> componentClasses, ICollection<KmJoint3dComponent> componentCollection)
        {
            // A null or empty class set returns 0 and adds nothing to the output.
            if (componentClasses == null || componentClasses.Count == 0) return 0;
            int nComponents = 0;
            Enumerate((c, level) =>
            {
                if (componentClasses.Contains(c.ComponentClass))
                {
                    nComponents++;
                    // The output collection may be null, in which case matches are only counted.
                    if (componentCollection != null) componentCollection.Add(c);
                }
                return true;
            });
            return nComponents;
        }

        public HashSet<string> GetQualifiers()
        {
            HashSet<string> qualifiers = new HashSet<string>();
            // Null or empty qualifiers are skipped, and duplicates collapse into one entry in the
            // set.
            Enumerate((c, level) => { string qualifier = c.Qualifier; if (!String.IsNullOrEmpty(qualifier)) qualifiers.Add(qualifier); return true; });
            return qualifiers;
        }
    }
}
