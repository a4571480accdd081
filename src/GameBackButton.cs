/*
 * On release, this button updates the current quiz for back or next, clears the chosen item slots
 * and switches to the menu playlist. It then loads the menu scene with the quiz panel flagged to
 * open.
 */
using UnityEngine;

public class GameBackButton : MonoBehaviour {
    public enum BackButtonType {
        back,
        retry,
        next,
    }
    public BackButtonType type;

    UISprite mySprite;
    void Start() {
        mySprite = GetComponent<UISprite>();
    }

    void OnPress(bool pressed) {
        if (pressed)
            mySprite.color = Color.gray;
        else {
            MasterAudio.PlaySoundAndForget("Click");
            mySprite.color = Color.white;
            // retry has no case, so currentQuiz stays the same and only the shared reset below
            // runs.
            switch (type) {
                case BackButtonType.back:
                    PlayerData.instance.currentQuiz = string.Empty;
                    break;
                case BackButtonType.next:
                    moveToNextStage();
                    break;
            }
            for (int x = 0; x < 5; x++)
                PlayerData.instance.chosenItems[x] = ItemType.none;
            MasterAudio.ChangePlaylistByName("menuTheme", true);
            MainMenuController.GoToQuizPanel = true;
            SceneController.ChangeScene((int)Scene.Menu, true);
        }
    }

    /// <summary>
    /// Scans the lvlJSON keys in order for currentQuiz and moves to the key after it. With keys a,
    /// b, c, the quiz b becomes c, while c or a key not in the list stays unchanged.
    /// </summary>
    void moveToNextStage() {
        for (int a = 0; a < LevelDataController.instance.lvlJSON.Count; a++) {
            if (LevelDataController.instance.lvlJSON.getKeyAt(a) == PlayerData.instance.currentQuiz) {
                if (LevelDataController.instance.lvlJSON.Count > a + 1)
                    PlayerData.instance.currentQuiz = LevelDataController.instance.lvlJSON.getKeyAt(a + 1);

                return;
            }
        }
    }
}
