/*
 * Adapts the profile service interface to the student backend, and only Update does real work: it
 * sends the profile's id and nickname to the student service, then returns the same profile once
 * that call completes. Create, Delete and GetProfiles throw NotSupportedException as soon as they
 * are called, while Get returns a faulted task instead.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.UserBackend;
using Ralvania.Profiles;
using Ralvania.Profiles.Service;

namespace TalreLin.AccountServices.Profiles
{
		public class ProfileUserService : IProfileService
	{
		private readonly UserBackend.Student.IStudentService studentService;
		public ProfileUserService(UserBackend.Student.IStudentService studentService)
		{
			this.studentService = studentService;
		}

		public UniTask<IProfile> Create(string nickname, CancellationToken cancellationToken = default)
		{
			throw new NotSupportedException();
		}

		public UniTask<IProfile> Delete(IProfile profile, CancellationToken cancellationToken = default)
		{
			throw new NotSupportedException();
		}

		public async UniTask<IProfile> Update(IProfile profile, CancellationToken cancellationToken = default)
		{
			await studentService.UpdateStudent(new UserStudentInfo(profile.Id, profile.Nickname), cancellationToken);
			return profile;
		}

		public UniTask<IProfile> Get(string id, CancellationToken cancellationToken = default)
		{
			// Unlike the other unsupported members, the error surfaces only when the returned task
			// is awaited, not at the call itself.
			return UniTask.FromException<IProfile>(new NotSupportedException());
		}

		public UniTask<IEnumerable<IProfile>> GetProfiles(CancellationToken cancellationToken = default)
		{
			throw new NotSupportedException();
		}
	}
}
