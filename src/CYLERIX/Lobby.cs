/*
 * Keeps the client's list of lobby users and passes events on to observers. Add and Remove only
 * ask the client to enter or leave the lobby. The list itself changes only when Update supplies a
 * new one, which then calls each observer's LobbyUpdate; MessageReceived relays chat messages the
 * same way.
 */
using System;
using System.Collections.Generic;
using ObserverPattern;

namespace CYLERIX
{
	public class Lobby : Observable<Lobby.Observer>
	{		
		public interface Observer
		{
			void LobbyUpdate();
			void MessageReceived(ChatMessage message);
		}
		
		private Client client;
		private List<User> users;

		public Lobby(Client client)
		{
			this.client = client;
			users = new List<User>();
		}

		public User CurrentUser
		{
			get { return client.CurrentUser; }
		}

		public List<User> Users
		{
			get { return users; }
		}

		/// <summary>
		/// A new list on each call, holding every user except the one that Equals the current user.
		/// </summary>
		public List<User> Opponents
		{
			get {
				var opponents = new List<User>();
				User currentUser = CurrentUser;
				foreach (User user in users) {
					if (user.Equals(currentUser)) continue;
					opponents.Add(user);
				}
				return opponents;
			}
		}

		public void Add(User user)
		{
			client.EnterLobby(user);
		}

		public void Remove(User user)
		{
			client.ExitLobby(user);
		}

		public void Update(List<User> users)
		{
			this.users = users;
			ObserversDo((obs) => {
				obs.LobbyUpdate();
			});
		}
		
		public void MessageReceived(ChatMessage message)
		{
			ObserversDo((obs) => {
				obs.MessageReceived(message);
			});
		}
	}
}
