using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.Menu
{
	/// <summary>
	/// A button that can be locked: while locked it does not react and shows its Text.
	/// </summary>
	public abstract class LockingButton : MonoBehaviour
	{
		[SerializeField] protected TextMeshProUGUI Text;

		protected Button Button
		{
			get { return GetComponent<Button>(); }
		}

		protected abstract void OnClick();

		protected virtual void OnEnable()
		{
			Button.onClick.AddListener(OnClick);
		}

		protected virtual void OnDisable()
		{
			Button.onClick.RemoveListener(OnClick);
		}

		protected virtual void UpdateState(bool interactible)
		{
			Button.interactable = interactible;
			Text.gameObject.SetActive(!interactible);
		}
	}
}
