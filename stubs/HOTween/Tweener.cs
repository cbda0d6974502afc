// Stand-in for HOTween (tween engine): Tweener, which moves named fields and properties of one target.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public class Tweener : ABSTweenComponent
    {
        internal readonly object target;
        readonly List<PropertyTween> properties = new List<PropertyTween>();

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target;
            this.duration = duration;
            parms.InitComponent(this);
            foreach (KeyValuePair<string, object> prop in parms.props)
            {
                PropertyTween pt = PropertyTween.Create(target, prop.Key, prop.Value);
                if (pt != null)
                    properties.Add(pt);
            }
        }

        // The start values are taken when the tween first runs.
        internal override void Startup()
        {
            if (TargetGone())
                return;
            foreach (PropertyTween pt in properties)
                pt.plugin.Startup(pt.Get(target));
        }

        internal override void Apply(float time, bool forward)
        {
            if (TargetGone())
            {
                Kill();
                return;
            }
            float progress = LinearEase.Evaluate(time, duration);
            foreach (PropertyTween pt in properties)
                pt.Set(target, pt.plugin.Evaluate(progress));
        }

        bool TargetGone()
        {
            UnityEngine.Object unityObject = target as UnityEngine.Object;
            return target == null || (!ReferenceEquals(unityObject, null) && unityObject == null);
        }

        internal override int KillTarget(object target)
        {
            if (destroyed || !ReferenceEquals(this.target, target))
                return 0;
            Kill();
            return 1;
        }

        internal override void Collect(Predicate<ABSTweenComponent> match, List<ABSTweenComponent> found)
        {
            if (!destroyed && match(this))
                found.Add(this);
        }

        // One field or property of the target and the plugin that computes its values.
        sealed class PropertyTween
        {
            internal ABSTweenPlugin plugin;
            FieldInfo fieldInfo;
            PropertyInfo propertyInfo;

            internal static PropertyTween Create(object target, string name, object endValue)
            {
                if (target == null)
                    return null;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                PropertyTween pt = new PropertyTween();
                Type type = target.GetType();
                pt.propertyInfo = type.GetProperty(name, flags);
                if (pt.propertyInfo == null || !pt.propertyInfo.CanRead || !pt.propertyInfo.CanWrite)
                {
                    pt.propertyInfo = null;
                    pt.fieldInfo = type.GetField(name, flags);
                }
                if (pt.fieldInfo == null && pt.propertyInfo == null)
                {
                    Debug.LogWarning("HOTween: " + type.Name + " has no field or property named \"" + name + "\"");
                    return null;
                }
                pt.plugin = endValue as ABSTweenPlugin ?? new PlugValue(endValue);
                return pt;
            }

            internal object Get(object target)
            {
                return fieldInfo != null ? fieldInfo.GetValue(target) : propertyInfo.GetValue(target, null);
            }

            internal void Set(object target, object value)
            {
                if (fieldInfo != null)
                    fieldInfo.SetValue(target, value);
                else
                    propertyInfo.SetValue(target, value, null);
            }
        }
    }
}
