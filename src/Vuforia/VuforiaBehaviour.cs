using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This is the main Vuforia script.
    /// 
    /// This class is a custom Behaviour and can be placed in a scene.
    /// It is responsible for initializing and deinitializing the Vuforia SDK.
    /// </summary>
    public class VuforiaBehaviour : VuforiaAbstractBehaviour
    {
        #region PRIVATE_MEMBER_VARIABLES

        /// <summary>
        /// Static, so the cached instance outlives a scene until Unity destroys that object.
        /// </summary>
        static private VuforiaBehaviour mVuforiaBehaviour = null;

        #endregion // PRIVATE_MEMBER_VARIABLES



        #region PUBLIC_MEMBER_PROPERTIES

        /// <summary>
        /// Accessor for the singleton VuforiaBehaviour per scene
        /// </summary>
        public static VuforiaBehaviour Instance
        {
            get
            {
                // A destroyed instance compares equal to null under Unity's rules, so the cache
                // refills with a new scene search. The result is null when no VuforiaBehaviour
                // exists.
                if (mVuforiaBehaviour == null)
                {
                    mVuforiaBehaviour =
                        FindObjectOfType<VuforiaBehaviour>();
                }

                return mVuforiaBehaviour;
            }
        }

        #endregion // PUBLIC_MEMBER_PROPERTIES



        #region MONOBEHAVIOUR_METHODS

        // This awake method is how we currently detect if we're playing on
        // Android, iOS or others.
        protected void Awake()
        {
            // Instantiate the platform specific Unity player.
            IUnityPlayer player = new NullUnityPlayer();

            // Android is checked first, then iOS, then play mode; any other platform keeps the
            // NullUnityPlayer.
            if (Application.platform == RuntimePlatform.Android)
            {
                // The current platform is Android.
                // We can use our Android player.
                player = new AndroidUnityPlayer();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The current platform is IOS.
                // We can use our IOS player.
                player = new IOSUnityPlayer();
            }
            else if (VuforiaRuntimeUtilities.IsPlayMode())
            {
                // The current platform is the Unity Editor.
                // We can use the PlayMode player to allow the Unity Editor
                // to still perform some sections of the Vuforia initialization.
                player = new PlayModeUnityPlayer();
            }

            // Set the correct player implementation.
            SetUnityPlayerImplementation(player);

            // Add the behaviour that helps Vuforia setting the
            // behaviour component factory
            gameObject.AddComponent<ComponentFactoryStarterBehaviour>();
        }

        #endregion // MONOBEHAVIOUR_METHODS
    }
}
