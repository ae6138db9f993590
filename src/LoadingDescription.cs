/*
 * Unity component that holds a progress bar reference and the kind of loading screen it serves,
 * defaulting to level loading.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class LoadingDescription : MonoBehaviourEx
{
    public UIProgressBar progressBar;
    public LoadingScreenType loadingType = LoadingScreenType.StandardLevelLoading;

    /// <summary>
    /// Loading screen kinds: the first startup or an ordinary level load.
    /// </summary>
    public enum LoadingScreenType
    {

        MainInitialization,
        StandardLevelLoading,
    }
}
