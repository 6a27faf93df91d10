/*
 * Plays each Splash found in loaded resources one after another, each starting when the previous
 * one calls back. When the splashes run out, it shows the preloader and loads scene index 1.
 */
namespace ValviNia.Splashes
{
    using System.Collections.Generic;
    using ValviNia.Extensions;
    using ValviNia.Preloader;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using Zenject;

    public class SplashesController : MonoBehaviour
    {
        [Inject]
        private Preloader _preloader;
        
        private Stack<Splash> _splashes;

        private void Awake()
        {
            // FindObjectsOfTypeAll also returns inactive objects.
            _splashes = Resources.FindObjectsOfTypeAll<Splash>().ToStack();
        }

        private void Start()
        {
            PlayNext();
        }

        private void PlayNext()
        {
            // An empty stack ends the chain, and with no splashes at all the preloader shows at
            // once.
            if (_splashes.Count <= 0)
            {
                _preloader.Show();
                _preloader.Set(25, () => SceneManager.LoadScene(1));
                return;
            }
            
            _splashes.Pop().Play(PlayNext);
        }
    }
}
