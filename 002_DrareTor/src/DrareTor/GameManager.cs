/*
 * Scene-wide manager that holds the player, the camera, the coin count and the gold multipliers,
 * and is reached through a lazily created static instance. Awake and OnEnable overwrite that
 * static reference with this component. When no player was assigned, Awake looks one up through
 * the Player tag. Start records when the level began.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
namespace DrareTor
{
    public class GameManager : MonoBehaviour
    {
        public int Coins = 0;

       
        static GameManager Instance;
        public static GameManager instance
        {
            get
            {
                // If nothing has registered yet, a bare manager object is created. AddComponent
                // runs its Awake at once, which registers it and searches for the Player-tagged
                // object.
                if (Instance == null)
                {
                    GameObject go = new GameObject();
                    go.name = "GameManager";
                    Instance = go.AddComponent<GameManager>();
                }
                return Instance;
            }
        }
        public CharacterController2D Player;
        public CinemachineVirtualCamera Camera;
        public float LevelStartTime;
        public float GoldAtStart;
        public float GoldMultiplier = 1;
        public float LuckyMultiplier = 1;
        public string SceneToExitInReplayPanel = "Main(DebugRoom)";
        private void Start()
        {
            LevelStartTime = Time.time;
        }
        public void Awake()
        {
            Instance = this;

            if (Player == null)
            {
                var pg = GameObject.FindGameObjectWithTag("Player");
                if (pg != null)
                {
                    Player = pg.GetComponent<CharacterController2D>();
                }
            }
        }
        public void OnEnable()
        {
            Instance = this;
        }
    }
}
