/*
 * Tracks one user's challenges with other users and passes each challenge action to the user's
 * Client, which returns promises. A sent challenge is recorded once the client's challenge promise
 * resolves with a non-null challenge. A received challenge is recorded when ChallengeReceived is
 * called, and observers are notified then and again on resolution. Accept and Reject need the
 * challenge to be in the received list, and Cancel needs it in the sent list; otherwise they throw
 * before the client is called. Neither list is pruned here, so the pending views filter by
 * IsPending instead.
 */
using System.Collections.Generic;
using System.Linq;
using ObserverPattern;
using UnityEngine;

namespace CYLERIX
{
    /// <summary>
    /// Observers get the ChallengeReceived and ChallengeResolved callbacks through the base class's
    /// ObserversDo.
    /// </summary>
    public class User : Observable<User.Observer>
    {
        public interface Observer
        {
            void ChallengeResolved(Challenge challenge);
            void ChallengeReceived(Challenge challenge);
        }

        private string name;
        private Client client;
        private List<Challenge> challengesSent;
        private List<Challenge> challengesReceived;

        /// <summary>
        /// Leaves the client null, while Challenge, Accept, Reject and Cancel all call through the
        /// client.
        /// </summary>
        public User(string name) : this(name, null)
        {

        }

        public User(string name, Client client)
        {
            this.name = name;
            this.client = client;
            this.challengesSent = new List<Challenge>();
            this.challengesReceived = new List<Challenge>();
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public Client Client
        {
            get
            {
                return client;
            }
        }

        public List<Challenge> ChallengesReceived
        {
            get
            {
                return challengesReceived;
            }
        }

        public List<Challenge> ChallengesSent
        {
            get
            {
                return challengesSent;
            }
        }

        /// <summary>
        /// Lists the receivers of sent challenges that are still pending and skips null entries; a
        /// new array is built on each read.
        /// </summary>
        public User[] PendingChallenged
        {
            get
            {
                return challengesSent.Where(each => each != null && each.IsPending).Select(each => each.Receiver).ToArray();
            }
        }

        public User[] PendingChallengers
        {
            get
            {
                return challengesReceived.Where(each => each != null && each.IsPending).Select(each => each.Sender).ToArray();
            }
        }

        public void Enter(Lobby lobby)
        {
            lobby.Add(this);
        }

        public void Exit(Lobby lobby)
        {
            lobby.Remove(this);
        }

        public override string ToString()
        {
            return name;
        }

        public Promises.Promise<Challenge> Challenge(User anotherUser)
        {
            // Blocks a second pending challenge to the same user, but an earlier challenge that is
            // already resolved does not block a new one.
            if (PendingChallenged.Contains(anotherUser))
                throw new System.Exception("User already challenged");

            // The challenge joins the sent list only after the promise resolves, so until then
            // PendingChallenged does not include anotherUser.
            return client.Challenge(anotherUser).Then(
                (challenge) => {
                    if (challenge != null)
                        challengesSent.Add(challenge);
                }
            );
        }

        public Promises.Promise<bool> Accept(Challenge challenge)
        {
            // Membership is tested with the list's Contains, which uses the challenge's Equals.
            if (!challengesReceived.Contains(challenge)) {
                string message = "User {0} cannot accept challenge {1}";
                throw new System.Exception(string.Format(message, this, challenge));
            } else {
                return client.AcceptChallenge(challenge);
            }
        }

        public Promises.Promise<bool> Reject(Challenge challenge)
        {
            if (!challengesReceived.Contains(challenge)) {
                string message = "User {0} cannot reject challenge {1}";
                throw new System.Exception(string.Format(message, this, challenge));
            } else {
                return client.RejectChallenge(challenge);
            }
        }

        public Promises.Promise<bool> Cancel(Challenge challenge)
        {
            if (!challengesSent.Contains(challenge)) {
                string message = "User {0} cannot cancel challenge {1}";
                throw new System.Exception(string.Format(message, this, challenge));
            } else {
                return client.CancelChallenge(challenge);
            }
        }

        public void ChallengeResolved(Challenge challenge)
        {
            // Observers are notified before the log line is built.
            ObserversDo(obs => {
                obs.ChallengeResolved(challenge);
            });

            // The status label comes from the first true flag, checked in the order accepted,
            // rejected, canceled, pending; for example, a challenge flagged both canceled and
            // pending logs as CANCELED.
            var message = string.Format("{0}: Challenge {1} from '{2}' to '{3}' is {4}",
                                        name, challenge.GetHashCode(), challenge.Sender.Name, challenge.Receiver.Name,
                challenge.IsAccepted ? "ACCEPTED" :
                challenge.IsRejected ? "REJECTED" :
                challenge.IsCanceled ? "CANCELED" :
                challenge.IsPending ? "PENDING?" :
                "WTF?");

            Debug.Log(message);
        }

        public void ChallengeReceived(Challenge challenge)
        {
            // The challenge is added before observers are notified, so an observer reading
            // ChallengesReceived or PendingChallengers already sees it.
            challengesReceived.Add(challenge);
            ObserversDo(obs => {
                obs.ChallengeReceived(challenge);
            });
        }
    }
}
