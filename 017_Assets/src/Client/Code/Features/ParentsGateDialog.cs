/*
 * Asks for a birth year and sends AgeVerified to the observer from OnRequestSubscribed when the
 * implied age is 18 to 149; anything else sends CloseWithoutVerifyingAge. Entry is submitted by
 * Enter, by reaching four characters, or by the touch keyboard's Done. Both outcomes disable
 * input, hide the keyboard and wait 250 ms before sending the result. Then the observer is
 * completed and the listeners are removed. The cancellable variant adds a close button and a
 * clickable overlay, which end the dialog without verification.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using TellaRel.UserDialogSystem;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;

namespace TellaRel
{
	public class ParentsGateDialog : UserDialog<ParentsGateDialogResult>
	{
		[SerializeField] Button closeButton;
		[SerializeField] Button overlayButton;
		[SerializeField] Animator animator;
		[SerializeField] InputField inputField;

		IObserver<ParentsGateDialogResult> observer;
        IAnalytics analytics;

		public override void Start()
		{
			base.Start();
			analytics = TellaRelManager.Instance?.Analytics;
		}

		protected override void OnRequestSubscribed(IObserver<ParentsGateDialogResult> observer, Dictionary<string, object> parameters)
		{
			this.observer = observer;
			overlayButton.interactable = false;

			// Only the key's presence matters; its value is never read.
			if(parameters != null && parameters.ContainsKey("closeButton"))
			{
				closeButton.gameObject.SetActive(true);

				closeButton.onClick.AddListener(HandleClose);

				overlayButton.interactable = true;
				overlayButton.onClick.AddListener(HandleClose);
			}
			else
			{
				closeButton.gameObject.SetActive(false);
			}

			inputField.Select();
			inputField.ActivateInputField();

			inputField.onEndEdit.AddListener(CheckEditStatus);
		}

		void CheckEditStatus(string status)
		{
			Debug.Log("CheckEditStatus status:" + status);

			// Without a touch keyboard, as in the editor, end-of-edit is ignored here and Update
			// handles submission.
			if(inputField.touchScreenKeyboard == null)
			{
				Debug.Log("null keyboard");
				return;
			}

			if(inputField.touchScreenKeyboard.status == TouchScreenKeyboard.Status.Done)
			{
				HandleOK();
			}
		}

		protected override void OnRequestDisposed()
		{
			ClearListeners();
		}

		protected override void OnRequestEscaped()
		{

		}

		void ClearListeners()
		{
			closeButton.onClick.RemoveAllListeners();
			overlayButton.onClick.RemoveAllListeners();
			inputField.onEndEdit.RemoveListener(CheckEditStatus);
		}

		void HandleOK()
		{
			if(int.TryParse(inputField.text, out int bornYear))
			{
				// Only years are compared: entering the current year minus 30 gives 30 and passes,
				// and minus 10 gives 10 and fails. Non-numeric text fails.
				var bornAge = DateTime.Now.Year - bornYear;
				
				if(bornAge >= 18 && bornAge < 150)
				{
					PassedAgeValidation().Forget();
				}
				else
				{
					FailedValidation().Forget();
				}
			}
			else
			{
				FailedValidation().Forget();
			}
			
			// Clearing the text also stops Update's four-character check from submitting again on
			// the next frame.
			inputField.text = "";
		}

		async UniTask PassedAgeValidation()
		{
			analytics?.LogEvent("Parent Gate Passed Age Validation");
			inputField.interactable = false;
			if(inputField.touchScreenKeyboard != null){inputField.touchScreenKeyboard.active = false;}
			await UniTask.Delay(250, false, PlayerLoopTiming.LastUpdate);

			observer.OnNext(ParentsGateDialogResult.AgeVerified);
			observer.OnCompleted();

			ClearListeners();
		}

		async UniTask FailedValidation()
		{
			analytics?.LogEvent("Parent Gate Failed Age Validation");
			inputField.interactable = false;
			if(inputField.touchScreenKeyboard != null){inputField.touchScreenKeyboard.active = false;}
			await UniTask.Delay(250, false, PlayerLoopTiming.LastUpdate);

			HandleClose();
		}

		void HandleClose()
		{
			analytics?.LogEvent("Parent Gate Closed Without Verifying Age");
			observer.OnNext(ParentsGateDialogResult.CloseWithoutVerifyingAge);
			observer.OnCompleted();

			ClearListeners();
		}

		protected override void Update()
		{
			base.Update();

			// The animator flag follows input focus in the editor and on-screen keyboard
			// visibility on devices.
			animator.SetBool("inputFieldFocused", Application.isEditor?inputField.isFocused:TouchScreenKeyboard.visible);
			
			if(inputField.text.Length > 0 )
			{
				// Four characters make a full year, so typing one submits it without pressing
				// Enter.
				if(Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return) || inputField.text.Length == 4)
				{
					HandleOK();
				}
			}
			
			if(Application.isEditor && Input.GetKeyUp(KeyCode.Space))
			{
				PassedAgeValidation().Forget();
			}
		}

	}
}
