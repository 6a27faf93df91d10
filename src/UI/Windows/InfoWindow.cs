/*
 * A generic message dialog. Init writes the given message and header, hides the header's container
 * when the header is empty, and shows the accept and cancel buttons according to the DialogButtons
 * flags. Accept closes with true. Cancel is routed to the inherited OnCloseClick.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI.Windows
{
	public class InfoWindow : Window
	{
		public class Parameters : Window.Parameters
		{
			public DialogButtons Buttons;

			public string Message;

			public string Header;

			/// <summary>
			/// This constructor leaves Header null, so the header area is hidden.
			/// </summary>
			public Parameters(string message, DialogButtons buttons = DialogButtons.Accept)
			{
				Message = message;
				Buttons = buttons;
			}
			
			public Parameters(string message, string header, DialogButtons buttons = DialogButtons.Accept)
			{
				Message = message;
				Header = header;
				Buttons = buttons;
			}
		}

		[SerializeField] private Button _acceptButton;

		[SerializeField] private Button _cancelButton;

		[SerializeField] private TextMeshProUGUI _header;

		[SerializeField] private TextMeshProUGUI _message;

		public override void Init(Window.Parameters parameters = null)
		{
			var param = parameters as Parameters;
			// Without Parameters, the texts and buttons stay as they are in the prefab.
			if (param == null)
			{
				return;
			}
			
			// Disables the LocalizedText components, so the localization component no longer
			// drives the texts that are set below.
			var text = _message.GetComponent<Languages.LocalizedText>();
			if (text != null)
			{
				text.enabled = false;
			}

			text = _header.GetComponent<Languages.LocalizedText>();
			if (text != null)
			{
				text.enabled = false;
			}
			
			_message.text = param.Message;
			_header.text = param.Header;

			// The header's parent object is toggled, so its whole container disappears when there
			// is no header.
			_header.transform.parent.gameObject.SetActive(! string.IsNullOrEmpty(_header.text));

			var buttons = param.Buttons;
			// Buttons is read as bit flags. Accept | Cancel shows both buttons, and Accept alone
			// hides cancel.
			_acceptButton.gameObject.SetActive((buttons & DialogButtons.Accept) != 0);
			_cancelButton.gameObject.SetActive((buttons & DialogButtons.Cancel) != 0);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			_acceptButton.onClick.AddListener(OnAccept);
			_cancelButton.onClick.AddListener(OnCloseClick);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_acceptButton.onClick.RemoveAllListeners();
			_cancelButton.onClick.RemoveAllListeners();
		}

		private void OnAccept()
		{
			Close(true);
		}
	}
}
