/*
 * Listens to UniTask's global unobserved-exception event between Initialize and Dispose and sends
 * each such exception to the Unity log. Backend and cloud-storage network failures are only noted
 * as plain messages. Everything else is wrapped with its type and stack trace and logged as an
 * error.
 */
using System;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend;
using Ralvania.CloudStorage.Models;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Profiles
{
	public class UnobservedTaskExceptionHandler : IInitializable, IDisposable
	{
		public void Initialize()
		{
			UniTaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
		}

		private void OnUnobservedTaskException(Exception exception)
		{
			if (NeedsToBeIgnored(exception))
			{
				Debug.Log($"Ignoring exception: {exception.Message}. Type: {exception.GetType()}");
				return;
			}
			Debug.LogException(new Exception($"Unobserved exception: {exception.Message}, type: {exception.GetType()}, stack: {exception.StackTrace}", exception));
		}

		private static bool NeedsToBeIgnored(Exception exception)
		{
			if (exception is BackendNetworkException || exception is CloudStorageNetworkException)
			{
				return true;
			}
			// Recurses down the inner-exception chain, so a network failure wrapped in any number
			// of other exceptions is still ignored.
			return exception.InnerException != null && NeedsToBeIgnored(exception.InnerException);
		}

		public void Dispose()
		{
			UniTaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
		}
	}
}
