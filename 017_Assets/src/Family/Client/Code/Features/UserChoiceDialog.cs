/*
 * Shows a yes/no dialog that reports the user's choice to an observer as a single bool: true for
 * OK, false for cancel, close or overlay. On subscription it fills the texts from the parameters
 * dictionary and wires the button listeners. Each handler emits one value, completes the observer
 * and then removes every listener. Escape picks cancel when the dialog is Cancellable and confirm
 * otherwise.
 */
using System;
using System.Collections.Generic;
using TellaRel.UserDialogSystem;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.UserDialogSystem
{
	public class UserChoiceDialog : UserDialog<bool>
	{
		[SerializeField] Button okButton;
		[SerializeField] Button cancelButton;

		[SerializeField] Button closeButton;
		[SerializeField] Button overlayButton;

		[SerializeField] Text titleText;
		[SerializeField] Text messageText;

		IObserver<bool> observer;

		protected override void OnRequestSubscribed(IObserver<bool> observer, Dictionary<string, object> parameters)
		{
			this.observer = observer;

			cancelButton.gameObject.SetActive(Cancellable);
			overlayButton.interactable = Cancellable;

			titleText.text = parameters.ContainsKey("title") ? (string)parameters["title"] : string.Empty;
			// The "message" and "ok" keys are required, and a missing one throws
			// KeyNotFoundException, while "title" falls back to an empty string.
			messageText.text = (string)parameters["message"];

			okButton.GetComponentInChildren<Text>().text = (string)parameters["ok"];
			okButton.onClick.AddListener(HandleConfirmation);

			if(Cancellable)
			{
				cancelButton.GetComponentInChildren<Text>(true).text = (string)parameters["cancel"];
				cancelButton.onClick.AddListener(HandleCancellation);
			}

			if(parameters.ContainsKey("closeButton"))
			{
				closeButton.gameObject.SetActive(true);

				closeButton.onClick.AddListener(HandleCancellation);

				// A close button makes the overlay clickable even when the dialog is not
				// Cancellable, so clicking outside the panel also reports false.
				overlayButton.interactable = true;
				overlayButton.onClick.AddListener(HandleCancellation);
			}
			else
			{
				closeButton.gameObject.SetActive(false);
			}

			// The "progress" value must be a bool, and only true shows the Panel/Progress child.
			if(parameters.TryGetValue("progress", out object progress))
			{
				if((bool)progress)
				{
					transform.Find("Panel").Find("Progress").gameObject.SetActive(true);
				}

			}
		}

		protected override void OnRequestDisposed()
		{
			ClearListeners();
		}

		protected override void OnRequestEscaped()
		{
			if(Cancellable)
			{
				HandleCancellation();
				return;
			}

			HandleConfirmation();
		}

		void ClearListeners()
		{
			okButton.onClick.RemoveAllListeners();
			cancelButton.onClick.RemoveAllListeners();
			closeButton.onClick.RemoveAllListeners();
			overlayButton.onClick.RemoveAllListeners();
		}

		void HandleConfirmation()
		{
			observer.OnNext(true);
			observer.OnCompleted();

			// Removing the listeners after completion stops a second click from sending another
			// value to an observer that has already completed.
			ClearListeners();
		}

		void HandleCancellation()
		{
			observer.OnNext(false);
			observer.OnCompleted();

			ClearListeners();
		}
	}
}
