using DallaVo.AssetManagement;
using Template;
using UnityEngine;
using UnityEngine.UI;
using static DallaVo.SceneManager;

namespace Host.Arcade
{
    /// <summary>
    /// The game the arcade lineage expects its caller to hand in, in its shortest form, played with the
    /// buttons of its canvas (GameCanvas, shown while a game is on): Tap scores a point, Miss loses a life
    /// (the game fails when none is left), Bonus offers the bonus (a rewarded advert worth 10 points). An
    /// extra life won on the main menu gives one more life in the next game. The template shows the menu, the
    /// continue offer, the store and settings around it.
    /// </summary>
    public class ArcadeGameManager : TemplateGameManager
    {
        const int BonusPoints = 10;

        int lives;
        bool extraLife;
        bool playing;
        GameObject canvas;
        Text scoreText;

        public string Status
        {
            get
            {
                return (playing ? "playing" : "not playing") + ", score " + Score + ", high score " + HighScore + ", lives " + lives
                    + (extraLife ? " (+1 extra life next game)" : "") + ", games played " + TotalGamesPlayed
                    + ", store currency " + StoreManager.Currency + ", time scale " + Time.timeScale;
            }
        }

        /// <summary>The continue offer has the rewarded continue, the rewarded skip and the skip bought by IAP.</summary>
        protected override ContinueButton ContinueButtonsState => ContinueButton.Continue | ContinueButton.Skip | ContinueButton.SkipIap;

        protected override bool ContinueGameAllowed => true;

        protected override string DefaultPlayerName => "Player";

        protected override int MaximumPlayerNameLength => 12;

        protected override void AddExtraLife()
        {
            extraLife = true;
            Debug.Log("[arcade] extra life won: the next game starts with 2 lives");
        }

        /// <summary>The ad network asks the player's consent (the template leaves consent to its caller).</summary>
        protected override void OnActivate(bool firstActivation)
        {
            base.OnActivate(firstActivation);
            if (firstActivation && AdvertManager.Available)
            {
                AdvertManager.RequestConsent();
            }
        }

        protected override void LoadAssets(AssetManager.IHandle parentHandle)
        {
        }

        protected override void LoadAssetsAfterScene(IScene scene, AssetManager.IHandle parentHandle)
        {
        }

        /// <summary>Wires the buttons of the game's canvas, then shows the main menu.</summary>
        protected override void SetupScene(IScene scene)
        {
            canvas = GameObject.Find("GameCanvas");
            scoreText = canvas.transform.Find("Score").GetComponent<Text>();
            canvas.transform.Find("Tap").GetComponent<Button>().onClick.AddListener(Tap);
            canvas.transform.Find("Miss").GetComponent<Button>().onClick.AddListener(Miss);
            canvas.transform.Find("Bonus").GetComponent<Button>().onClick.AddListener(Bonus);
            UpdateView();
            Startup(null);
        }

        protected override void StartGame(StartGameReason reason)
        {
            lives = 1;
            if (reason == StartGameReason.NewGame && extraLife)
            {
                lives++;
                extraLife = false;
            }
            playing = true;
            UpdateView();
            Debug.Log("[arcade] game started (" + reason + "), score " + Score + ", lives " + lives);
        }

        public override void ResetGame()
        {
            playing = false;
            lives = 0;
            UpdateView();
        }

        public void Tap()
        {
            if (Playing)
            {
                Score++;
                UpdateView();
            }
        }

        public void Miss()
        {
            if (Playing && --lives <= 0)
            {
                playing = false;
                Debug.Log("[arcade] game over, score " + Score);
                StopGame(StopGameReason.Failed, "out of lives");
            }
            UpdateView();
        }

        public void Bonus()
        {
            if (Playing)
            {
                ShowBonus(() =>
                {
                    Score += BonusPoints;
                    Debug.Log("[arcade] bonus won: +" + BonusPoints + " points");
                    UpdateView();
                }, () => Debug.Log("[arcade] bonus declined"), BonusDescriptionKey);
            }
        }

        bool Playing => playing && GameState == State.Started && !PausedActive;

        void UpdateView()
        {
            if (canvas != null)
            {
                canvas.SetActive(playing);
                scoreText.text = "score " + Score + ", lives " + lives;
            }
        }
    }

    /// <summary>The arcade lineage's initialiser: the template managers, then the game handed in.</summary>
    public class ArcadeInitialiser : GameTemplateInitialiser
    {
        public ArcadeGameManager GameManager { get; private set; }

        protected override void OnInitialise()
        {
            base.OnInitialise();
            GameManager = AcquireManager<ArcadeGameManager>();
        }
    }
}
