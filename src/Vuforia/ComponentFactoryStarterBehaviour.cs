/*
 * Runs, at Awake, every parameterless instance method of the object's runtime type that carries a
 * FactorySetter attribute; here the one such method installs the Vuforia behaviour component
 * factory.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Vuforia
{
    public class ComponentFactoryStarterBehaviour : MonoBehaviour
    {
        void Awake()
        {
            // DeclaredOnly limits the search to methods declared on the runtime type itself;
            // non-public and public methods are gathered in two passes and merged into one list.
            var methods = GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).ToList();

            methods.AddRange(GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));

            foreach (var method in methods)
                foreach (var attr in method.GetCustomAttributes(true))
                    if (attr is FactorySetter) {
                        var del = Delegate.CreateDelegate(typeof(System.Action), this, method) as System.Action;

                        if (del != null)
                            del();
                    }
        }

        [FactorySetter]
        void SetBehaviourComponentFactory()
        {
            Debug.Log("Setting BehaviourComponentFactory");
            BehaviourComponentFactory.Instance =
                new VuforiaBehaviourComponentFactory();
        }
    }
}
