/*
 * Plays a short animated praise text. Show takes a pooled text, sets it to the localized phrase
 * for the given index and runs a squash, rotate, gradient and outline animation, which returns the
 * text to the pool when it ends. The nested Pool resets each text to a hidden, tilted, opaque pose
 * on creation and on every reuse, so each animation starts from the same state.
 */
using UnityEngine;
using Zenject;
using TMPro;
using DG.Tweening;
using ValviNia.Extensions;
using ValviNia.Languages;
using System;
using UnityEngine.UI;

namespace ValviNia.Game.Approval
{
    public class ApprovalView : MonoBehaviour
    {
        public class Pool : MonoMemoryPool<TextMeshProUGUI>
        {
            /// <summary>
            /// Copied once from the first created text's shared material and then assigned to every
            /// pooled text, so they all share one instance.
            /// </summary>
            Material _textFontMaterial;

            protected override void OnCreated(TextMeshProUGUI item)
            {
                base.OnCreated(item);

                if (_textFontMaterial == null)
                    _textFontMaterial = new Material(item.fontSharedMaterial);
                
                Reset(item);
            }

            protected override void Reinitialize(TextMeshProUGUI item)
            {
                base.Reinitialize(item);

                Reset(item);
            }
            
            private void Reset(TextMeshProUGUI item)
            {
                var c = item.outlineColor;
                // Rebuilds the outline color from its own channels, opaque again, so an outline
                // the last animation faded out shows on the next one.
                item.outlineColor = new Color32(c.r, c.g, c.b, 255);
                item.SetAlpha(1f);
                // Scale 0 and a -19 degree tilt are the start pose that Animate grows and rotates
                // out of. SetAsLastSibling draws the newest text above older ones.
                item.transform.SetScale(0f);
                item.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -19));
                item.fontMaterial = _textFontMaterial;
                item.transform.SetAsLastSibling();
            }
        }
        
        [Inject] Pool _pool;
        
        public void Show(int index)
        {
            var text = _pool.Spawn();
            // The enum member is found by name, so index 3 looks up Approval3; Enum.Parse throws
            // when no such member exists.
            text.text = Localization.GetText((LocalizationItem)Enum.Parse(typeof(LocalizationItem), "Approval" + index));
            Animate(text);
        }
        
        private void Animate(TextMeshProUGUI text)
        {
            Transform t = text.transform;
            
            // Every duration is scaled by 2/3, and the four tracks are inserted at time 0 so they
            // run together; for example, the rotation track lasts (0.4+0.3+0.2)*2/3 = 0.6 s. The
            // despawn callback is appended after all of them, so it runs once the longest track
            // has finished.
            DOTween.Sequence()
                .Append(t.DOLocalRotate(new Vector3(0, 0, 10f), 0.4f * 2f / 3f))
                .Append(t.DOLocalRotate(new Vector3(0, 0, -1.5f), 0.3f * 2f / 3f))
                .Append(t.DOLocalRotate(Vector3.zero, 0.2f * 2f / 3f))
                .Insert(
                0f,
                DOTween.Sequence()
                    .Append(t.DOScale(new Vector3(0.65f, 1.08f), 0.2f * 2f / 3f))
                    .Append(t.DOScale(new Vector3(1.1f, 0.66f), 0.25f * 2f / 3f))
                    .Append(t.DOScale(Vector3.one, 0.2f * 2f / 3f))
                    .AppendInterval(0.4f * 2f / 3f)
                    .Append(t.DOScale(new Vector3(0.8f, 0.5f), 0.2f * 2f / 3f))
                    .Append(t.DOScale(new Vector3(1.92f, 3f), 0.2f * 2f / 3f)))
                .Insert(
                0f,
                DOTween.Sequence()
                    .Append(text.DoGradientFrom(new VertexGradient(Color.white), 0.7f * 2f / 3f))
                    .Append(text.DOFade(0f, 0.2f * 2f / 3f).SetDelay(0.6f * 2f / 3f)))
                .Insert(
                0f,
                DOTween.Sequence()
                    .Append(text.OutlineFrom(Color.white, 0.7f * 2f / 3f))
                    .AppendInterval(0.6f * 2f / 3f)
                    .Append(text.DoOutlineFade(0f, 0.2f * 2f / 3f)))
                .AppendCallback(() => _pool.Despawn(text));
        }
    }
}
