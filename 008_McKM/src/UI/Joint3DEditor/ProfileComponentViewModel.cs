/*
 * Shows a beam or column component of a joint and assembles a mixed property list for it. The list
 * starts with seven fixed profile properties. Next come the joint's object-level and type-level
 * parameters for this profile as prebuilt items, then the component's own properties. A final pass
 * wraps each dynamic property with its script flag and keeps the prebuilt items as they are.
 */
using System;
using System.Collections.Generic;
using McKM.UI.Joint3DEditor;
using Pelvira;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Оболочка вида для компонента сборки, представляющего профиль (элемент КМ).
    /// </summary>
    internal class ProfileComponentViewModel : ObjectComponentViewModel
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public ProfileComponentViewModel(IKmJoint3dComponent profileComponent)
            : base(profileComponent)
        {
        }

        /// <inheritdoc/>
        protected override void UpdateStateOverride()
        {
            base.UpdateStateOverride();

            var profileInstance = ObjectId.GetObjectOfType<KmObjectInstance>();
            // An object id that does not resolve to a KmObjectInstance stops the update after the
            // base step.
            if (profileInstance == null)
                return;

            // доопределим имя
            Name = profileInstance.IsColumn ? Resources.ComponentName_Column : Resources.ComponentName_Beam;

            // построим параметры
            var props = new List<object>()
                            {
                                profileInstance.GetProperty("objType"),
                                profileInstance.GetProperty("prtSectionType"),
                                profileInstance.GetProperty("prtstd"),
                                profileInstance.GetProperty("prtDymType"),
                                profileInstance.GetProperty("prtGeomLength"),
                                profileInstance.GetProperty("Rotation"),
                                profileInstance.GetProperty("objInsAlignType")
                            };


            // props is a list of object so it can hold both McDynamicProperty values and the ready
            // Joint3DPropertyItemViewModel items added below.
            var joint = this.Joint;
            if (joint != null)
            {
                var objPartParams = new Dictionary<string, KmJoint3dPartParamInfo>();
                var typePartParams = new Dictionary<string, KmJoint3dPartParamInfo>();
                if (joint.GetObjectParameters(profileInstance, objPartParams, typePartParams))
                {
                    // Pass 0 reads the object-level parameters and makes them read-only; pass 1
                    // reads the type-level parameters and leaves them editable.
                    for (int s = 0; s < 2; s++)
                    {
                        foreach (var p in (s == 0) ? objPartParams : typePartParams)
                        {
                            var pinfo = p.Value;

                            // Entries without a value are skipped, which also keeps the GetType
                            // call below from running on null.
                            if (pinfo.Value == null)
                                continue;

                            var joint3dParamItem = new Joint3DPropertyItemViewModel()
                            {
                                Category = McKM.Resources.Strings.Parameters,
                                IsReadOnly = s == 0,
                                Name = pinfo.SystemName,
                                DisplayName = pinfo.DisplayName,
                                Value = pinfo.Value,
                                ValueType = pinfo.Value.GetType()
                            };

                            props.Add(joint3dParamItem);
                        }
                    }
                }
            }

            var specProps = new List<McDynamicProperty>();
            // With no component the ?. yields null, the comparison is false and nothing is added.
            // Otherwise the returned count decides whether the properties are appended.
            if (JointComponent?.GetProperties(specProps) > 0)
            {
                props.AddRange(specProps);
            }

            var propsViewModels = new List<Joint3DPropertyItemViewModel>();

            foreach (var p in props)
            {
                // Any other entry, including a null returned by GetProperty, matches neither
                // pattern and is left out.
                if (p is McDynamicProperty property)
                {
                    var propViewModel = new Joint3DPropertyItemViewModel();
                    propViewModel.InitFrom(p);
                    propViewModel.CanHaveScript = GetScript(property.Name, out string script);
                    propViewModel.Script = script;
                    propsViewModels.Add(propViewModel);
                }
                else if (p is Joint3DPropertyItemViewModel)
                {
                    propsViewModels.Add((Joint3DPropertyItemViewModel)p);
                }
            }

            PropertyItemsSource.Source = propsViewModels;
        }
    }
}
