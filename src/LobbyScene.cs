using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CYLERIX;

/// <summary>
/// Enters the lobby while the scene lives: lists the opponents, shows the chat, sends and answers
/// challenges, and moves on to SetupBoardScene when a game begins.
/// </summary>
public class LobbyScene : MonoBehaviour, Lobby.Observer, User.Observer
{
	public SelectableList usersList;
	public ScrollableList chatList;
	public InputField chatInput;
	public ChallengeSentDialog challengeSentDialog;
	public ChallengeReceivedDialog challengeReceivedDialog;

	private Lobby lobby;
	private User currentUser;

	public static void Load()
	{
		SceneManager.LoadScene("LobbyScene");
	}

	void Start()
	{
		lobby = Client.Instance.Lobby;
		currentUser = Client.Instance.CurrentUser;

		lobby.AddObserver(this);
		currentUser.AddObserver(this);
		Client.Instance.GameBegin += GameBegin;

		currentUser.Enter(lobby);
	}

	/// <summary>
	/// Leaving the scene stops listening and takes the user out of the lobby.
	/// </summary>
	void OnDestroy()
	{
		lobby.RemoveObserver(this);
		currentUser.RemoveObserver(this);
		Client.Instance.GameBegin -= GameBegin;

		currentUser.Exit(lobby);
	}

	public void LobbyUpdate()
	{
		usersList.ReplaceItems(lobby.Opponents);
	}

	public void MessageReceived(ChatMessage message)
	{
		var item = chatList.Add(message);
		message.DisplayOn(item);
	}

	public void SendButton_Click()
	{
		var text = chatInput.text;
		// An empty or blank line sends nothing.
		if (text.Trim().Length == 0)
			return;

		Client.Instance.SendChatMessage(currentUser.Name, text);
		chatInput.text = string.Empty;
	}

	public void ChallengeButton_Click()
	{
		var opponent = usersList.SelectedItem as User;
		if (opponent == null)
			return;

		challengeSentDialog.ShowChallenge(currentUser, opponent);
	}

	public void ChallengeReceived(Challenge challenge)
	{
		// The dialog walks through every pending challenge itself, so it is opened only once.
		if (!challengeReceivedDialog.IsShowing)
			challengeReceivedDialog.Show(currentUser);
	}

	/// <summary>
	/// Nothing to do: both dialogs follow the challenge they show.
	/// </summary>
	public void ChallengeResolved(Challenge challenge)
	{
	}

	private void GameBegin(Game game)
	{
		SetupBoardScene.Load(game);
	}
}
