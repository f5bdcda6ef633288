using System;
using zenvanor.ARC.Core;

namespace zenvanor.ARC.Impl
{
    /// <summary>
    /// The component a user puts on an image target: it runs the page script named after its
    /// GameObject, so GameObject "Teremok_1" runs class Trackable_Teremok_1.
    /// </summary>
    public class ITrackableScript : AUnityScript
    {
        AScript _script;

        void Awake()
        {
            string className = "Trackable_" + gameObject.name;
            // Unity compiles scripts into more than one assembly, so every loaded one is searched.
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(className);
                if (t != null && typeof(AScript).IsAssignableFrom(t))
                {
                    _script = (AScript)Activator.CreateInstance(t);
                    break;
                }
            }
            if (_script == null) throw new Exception("ITrackableScript: no script class \"" + className + "\" for GameObject \"" + gameObject.name + "\".");
            _script.setDetector(this);
            _scriptName = className;
        }

        public override ITrackable getTrackable() { return _script.getTrackable(); }
        public override IScript getScript() { return _script; }
    }
}
