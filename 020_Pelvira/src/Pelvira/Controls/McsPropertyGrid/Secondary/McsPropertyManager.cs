/*
 * Helpers for a grid that edits one or many objects at once. Each works on a list of property
 * descriptors that stand for the same property on every selected object. IsPropertyCommon builds
 * that list. The other methods reduce such a list to one category, editor, editor index, read-only
 * flag or description, taking the first descriptor that supplies it.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    static class McsPropertyManager
    {
        public static bool IsPropertyCommon(bool multiselect, PropertyDescriptor property, object ownerProperty, object[] owners, ref List<PropertyDescriptor> resultAnalogs, int nestedLevel)
        {
            if (!multiselect)
            {
                resultAnalogs.Add(property);
                return true;
            }
            else
            {
                // Counts the owners that have a property with the same name and the same effective
                // type; the break lets each owner add at most one descriptor.
                int match = 0;

                for (int i = 0; i < owners.Length; ++i)
                {
                    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(owners[i]);


                    for (int j = 0; j < properties.Count; ++j)
                    {
                        PropertyDescriptor p = properties[j];
                        // Types come from McsTypeConverterManager.GetType, which can use a
                        // converted current value, so two properties with the same name can still
                        // fail to match.
                        System.Type typep = McsTypeConverterManager.GetType(p, owners[i]);
                        System.Type typeProperty = McsTypeConverterManager.GetType(property, ownerProperty);
                        if (typep == typeProperty && properties[j].Name == property.Name)
                        {
                            resultAnalogs.Add(p);
                            ++match;
                            break;
                        }

                    }//end of for

                }//end of for

                // Example: with three owners where only two have the property, match is 2, so the
                // caller's reference becomes null and false is returned; descriptors already added
                // stay in the list object that was passed in.
                if (match == owners.Length)
                {
                    return true;
                }
                else
                {
                    resultAnalogs = null;
                    return false;
                }
            }
        }

        public static string GetCategory(List<PropertyDescriptor> propertyes)
        {
            for (int i = 0; i < propertyes.Count; ++i)
            {
                string cat = propertyes[i].Category.ToString();
                if (cat != null && cat != "")
                    return cat;

            }//end of for

            return null;
        }

        public static object GetEditor(List<PropertyDescriptor> propertyes, System.Type editorBaseType)
        {
            for (int i = 0; i < propertyes.Count; ++i)
            {
                object editor = propertyes[i].GetEditor(editorBaseType);
                if (editor != null)
                    return editor;

            }//end of for

            return null;
        }

        public static int GetEditorIndex(List<PropertyDescriptor> propertyes, System.Type editorBaseType)
        {
            for (int i = 0; i < propertyes.Count; ++i)
            {
                object editor = propertyes[i].GetEditor(editorBaseType);
                if (editor != null)
                    return i;

            }//end of for

            // Returns 0 both when the first descriptor has the editor and when none does.
            return 0;
        }

        public static bool IsReadOnly(ref PropertyDescriptor[] properties)
        {
            for (int i = 0; i < properties.Length; ++i)
            {
                // True as soon as any one descriptor is read-only; an empty array gives false.
                if (properties[i].IsReadOnly)
                    return true;
            }

            return false;
        }

        public static string Description(ref PropertyDescriptor[] properties)
        {
            for (int i = 0; i < properties.Length; ++i)
            {
                if (properties[i].Description != null && properties[i].Description != "")
                    return properties[i].Description;
            }

            return "";
        }

    }//end of class
}
