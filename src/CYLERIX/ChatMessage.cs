/*
 * Chat entries that carry an optional timestamp, build their own text and style a list-item
 * GameObject to show it. ToString returns TranslatedString. The enter, exit and game-start
 * messages translate a fixed format string, fill in user names, and show the text centred in grey
 * at size 12 over a fully transparent background image. Regular messages are not translated and
 * set only the child Text's content, leaving its colour, alignment and size as they were.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

using NLTExtensions;
using ObjectExtensions;
using ColorExtensions;

namespace CYLERIX {
    public abstract class ChatMessage {
        /// <summary>
        /// Nullable and stored as given; nothing here fills it in when it is absent.
        /// </summary>
        private DateTime? timestamp;

        public ChatMessage(DateTime? timestamp) {
            this.timestamp = timestamp;
        }

        public DateTime? Timestamp { get { return this.timestamp; } }

        public abstract string TranslatedString();
        public abstract void DisplayOn(GameObject listItem);

        public override string ToString() {
            return TranslatedString();
        }
    }

    public class EnterChatMessage : ChatMessage {
        private string userName;

        public EnterChatMessage(DateTime? timestamp, string userName) : base(timestamp) {
            this.userName = userName;
        }

        public string UserName { get { return this.userName; } }

        public override string TranslatedString() {
            // The format string is translated before the name is inserted, so a translation must
            // keep the {0} placeholder.
            return string.Format(NLTExtensions.Extensions.Translated("<color=silver>{0}</color> has entered the conversation."), UserName);
        }

        public override void DisplayOn(GameObject listItem) {
            // Each styling block runs only when the item has a child Text; IfNotNull skips it
            // otherwise.
            listItem.GetComponentInChildren<Text>()
                .IfNotNull(text => {
                    text.TranslatableText("<color=silver>{0}</color> has entered the conversation.", UserName);
                    // Hue 0 and saturation 0 with brightness 0.4 describe a dark grey.
                    text.color = Color.white.WithHSV(hue:0, saturation:0, brightness:0.4f);
                    text.alignment = TextAnchor.MiddleCenter;
                    text.fontSize = 12;
                });
            listItem.GetComponent<Image>()
                .IfNotNull(image => {
                    // Alpha 0 makes the background image fully transparent, so only the text is
                    // visible.
                    image.color = Color.white.WithAlpha(0);
                });
        }
    }

    public class ExitChatMessage : ChatMessage {
        private string userName;

        public ExitChatMessage(DateTime? timestamp, string userName) : base(timestamp) {
            this.userName = userName;
        }

        public string UserName { get { return this.userName; } }

        public override string TranslatedString() {
            return string.Format(NLTExtensions.Extensions.Translated("<color=silver>{0}</color> has left the conversation."), UserName);
        }

        public override void DisplayOn(GameObject listItem) {
            listItem.GetComponentInChildren<Text>()
                .IfNotNull(text => {
                    text.TranslatableText("<color=silver>{0}</color> has left the conversation.", UserName);
                    text.color = Color.white.WithBrightness(0.4f);
                    text.alignment = TextAnchor.MiddleCenter;
                    text.fontSize = 12;
                });
            listItem.GetComponent<Image>()
                .IfNotNull(image => {
                    image.color = Color.white.WithAlpha(0);
                });
        }
    }

    public class GameBeginMessage : ChatMessage {
        private string player1UserName;
        private string player2UserName;

        public GameBeginMessage(DateTime? timestamp, string player1UserName, string player2UserName) : base(timestamp) {
            this.player1UserName = player1UserName;
            this.player2UserName = player2UserName;
        }

        public string Player1UserName { get { return this.player1UserName; } }
        public string Player2UserName { get { return this.player2UserName; } }

        public override string TranslatedString() {
            // {0} takes the first player and {1} the second, so a translation may reorder them but
            // must keep both.
            return string.Format(NLTExtensions.Extensions.Translated("<color=silver>{0}</color> started a game with <color=silver>{1}</color>."), Player1UserName, Player2UserName);
        }

        public override void DisplayOn(GameObject listItem) {
            listItem.GetComponentInChildren<Text>()
                .IfNotNull(text => {
                    text.TranslatableText("<color=silver>{0}</color> started a game with <color=silver>{1}</color>.", Player1UserName, Player2UserName);
                    text.color = Color.white.WithBrightness(0.4f);
                    text.alignment = TextAnchor.MiddleCenter;
                    text.fontSize = 12;
                });
            listItem.GetComponent<Image>()
                .IfNotNull(image => {
                    image.color = Color.white.WithAlpha(0);
                });
        }
    }

    public class RegularMessage : ChatMessage {
        private string userName;
        private string message;

        public RegularMessage(DateTime? timestamp, string userName, string message) : base(timestamp) {
            this.userName = userName;
            this.message = message;
        }

        public string UserName { get { return this.userName; } }
        public string Message { get { return this.message; } }

        public override string TranslatedString() {
            // The sender's name is shown at size 16 with the message on the next line; for example
            // "ann" and "hi" give "<size=16>ann</size>:\nhi".
            return string.Format("<size=16>{0}</size>:\n{1}", UserName, Message);
        }

        public override void DisplayOn(GameObject listItem) {
            // Only the text content is set here, unlike the system messages, so the list item
            // keeps its own colour, alignment and font size.
            Text text = listItem.GetComponentInChildren<Text>();
            if (text != null) {
                text.text = TranslatedString();
            }
        }
    }
}
