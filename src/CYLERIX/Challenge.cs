/*
 * Tracks one challenge between two users. The state field is never set by the constructor, so it
 * starts as PENDING, the enum's first value. Resolve moves it exactly once to accepted, rejected
 * or canceled, then calls ChallengeResolved on the sender and then on the receiver.
 */
using System;

namespace CYLERIX
{
	public class Challenge
	{
		private enum State {PENDING, ACCEPTED, REJECTED, CANCELED}

		private User sender;
		private User receiver;

		private State state;

		public Challenge(User sender, User receiver)
		{
			this.sender = sender;
			this.receiver = receiver;
		}

		public User Sender
		{
			get { return sender; }
		}

		public User Receiver
		{
			get { return receiver; }
		}

		public bool IsPending
		{
			get { return state == State.PENDING; }
		}

		public bool IsAccepted
		{
			get { return state == State.ACCEPTED; }
		}

		public bool IsRejected
		{
			get { return state == State.REJECTED; }
		}

		public bool IsCanceled
		{
			get { return state == State.CANCELED; }
		}

		public bool IsResolved
		{
			get { return state != State.PENDING; }
		}

		/// <summary>
		/// A null value cancels, true accepts and false rejects. A second call throws before either
		/// the state or any user is touched.
		/// </summary>
		public void Resolve(bool? value)
		{
			if (IsResolved) {
				throw new Exception("Challenge already resolved");
			}
			if (value == null) {
				state = State.CANCELED;
			} else {
				state = value.Value ? State.ACCEPTED : State.REJECTED;
			}
			NotifyUsers();
		}

		private void NotifyUsers()
		{
			sender.ChallengeResolved(this);
			receiver.ChallengeResolved(this);
		}
	}
}
