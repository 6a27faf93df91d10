/*
 * Slide-out cheat panel that shows one block for each loaded scene that has a block prefab.
 * Construct indexes the injected prefabs by ParentScene and builds a block for the active scene;
 * sceneLoaded and sceneUnloaded then add and destroy blocks as scenes come and go. Start loads
 * Main additively, which raises sceneLoaded for it. The button slides the panel, shows or hides
 * the mask, and refreshes every shown block on opening.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Plugins.Options;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using ColorOptions = DG.Tweening.Plugins.Options.ColorOptions;
using ValviNia.UI;

namespace ValviNia.Cheats
{
    public class CheatsMenu : MonoBehaviour
    {
        [SerializeField] private Transform _root;
        [SerializeField] private Button _button;
        /// <summary>
        /// Keyed by scene name; ToDictionary throws if two prefabs return the same ParentScene.
        /// </summary>
        private Dictionary<string, Block> _blocksPrefabs = new Dictionary<string, Block>();

        /// <summary>
        /// Blocks currently instantiated, keyed by the name of the scene they were made for.
        /// </summary>
        private Dictionary<string, Block> _shown = new Dictionary<string, Block>();

        private IInstantiator _instantiator;
        private RectTransform _rectTransform;
        private bool _active;
        private WindowMask _mask;

        private void Start()
        {
            SceneManager.LoadScene ("Main", LoadSceneMode.Additive);
        }

        [Inject]
        private void Construct(Block[] blocks, IInstantiator instantiator, WindowMask mask)
        {
            _mask = mask;
            _blocksPrefabs = blocks.ToDictionary(block => block.ParentScene, block => block);
            _instantiator = instantiator;
            // Covers the scene already active at injection time, since sceneLoaded reports only
            // scenes loaded later.
            OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        }


        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
            _button.onClick.AddListener(OnButton);
        }

        private void OnButton()
        {
            // Reads _active before it flips: from inactive it tweens anchored x to the panel
            // width, from active back to 0, over 0.2 s.
            _rectTransform.DOAnchorPosX(_active?0f :_rectTransform.sizeDelta.x, 0.2f);
            _active = !_active;
            if (_active)
            {
                _mask.Show(0.5f, 0.2f);
                foreach (var shown in _shown)
                {
                    shown.Value.UpdateView();
                }
            }
            else
            {
                _mask.Hide(0.2f);
            }
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
            _button.onClick.RemoveAllListeners();
        }

        private void Awake()
        {
            _rectTransform = transform as RectTransform;
        }

        private void Show()
        {
            _rectTransform.DOAnchorPosX(0f, 0.5f);
        }

        /// <summary>
        /// Destroys the block made for the unloaded scene, if there is one, along with its items.
        /// </summary>
        private void OnSceneUnloaded(Scene scene)
        {
            if (!_shown.ContainsKey(scene.name)) return;
            Block old = _shown[scene.name];
            _shown.Remove(scene.name);
            Destroy(old.gameObject);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Scenes without a prefab are ignored, and a scene that already has a block does not
            // get a second one.
            if (!_blocksPrefabs.ContainsKey(scene.name)) return;
            if (_shown.ContainsKey(scene.name)) return;
            // The block's items are injected from the loaded scene's own container.
            var container = scene.GetRootGameObjects().Select(root => root.GetComponent<SceneContext>()).First(context => context != null).Container;
            Block block = container.InstantiatePrefabForComponent<Block>(_blocksPrefabs[scene.name], _root);
            // Only the first block slides the panel to x 0.
            if (_shown.Count == 0) Show();
            _shown.Add(scene.name, block);
        }
    }
}
