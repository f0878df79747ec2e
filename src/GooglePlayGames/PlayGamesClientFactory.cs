/*
 * Picks the Play Games client for the current runtime: a DummyClient inside the Unity editor,
 * otherwise an AndroidClient built from the given configuration.
 */
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames {
    using Logger = GooglePlayGames.OurUtils.Logger;

	class PlayGamesClientFactory {
        /// <summary>
        /// Gets the platform play games client.
        /// </summary>
        /// <returns>The platform play games client.</returns>
		internal static IPlayGamesClient GetPlatformPlayGamesClient(PlayGamesClientConfiguration config) {
            // The editor path ignores config.
            if (Application.isEditor) {
                Logger.d("Creating IPlayGamesClient in editor, using DummyClient.");
                return new DummyClient();
            }

            Debug.Log("Creating Android IPlayGamesClient Client");
            Logger.d("Creating Android IPlayGamesClient Client");
            return new GooglePlayGames.Android.AndroidClient(config);
        }

    }
}
