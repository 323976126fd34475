/*
 * Drives the sequence of enemy waves: each wave's enemy total is split into sections, and each
 * section is passed in turn to EnemyManager to spawn. When EnemyManager reports all monsters
 * killed, the next section starts, or after the last one an end-of-wave sequence raises
 * OnEndOfWave, waits three seconds and builds a larger wave. Monster deaths outside fever mode
 * advance the kill count and the progress sent through OnWaveProgress. A fever wave, started by
 * LevelManager's OnFeverMode, stores the rest of the current wave, spawns one large section and
 * resumes the stored remainder afterwards. The wave number and per-wave enemy count are saved in
 * PlayerPrefs so play continues across sessions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DallaVo.IdleCastle.Managers
{
    public class WaveManager : MonoBehaviour
    {
        public delegate void StartWaveAction(int wave);
        public static event StartWaveAction OnStartWave;
        public delegate void EndOfWaveAction();
        public static event EndOfWaveAction OnEndOfWave;
        public delegate void EndOfFeverWaveAction();
        public static event EndOfWaveAction OnEndOfFeverWave;
        public delegate void WaveProgressAction(float progress);
        public static event WaveProgressAction OnWaveProgress;

        [SerializeField] EnemyManager enemyManager;

        [SerializeField] int currentWave;
        /// <summary>
        /// The serialized value is always replaced in Awake by the saved count, which defaults to
        /// 15.
        /// </summary>
        [SerializeField] int enemyCountPerWave = 10;
        /// <summary>
        /// Percentage growth of the enemy count applied in IncreaseWaveValues.
        /// </summary>
        [SerializeField] int enemyIncreasePerLevel = 5;
        int currentWaveKillCount;
        /// <summary>
        /// Cap on a single section's size, replaced in Start by EnemyManager's value; it also
        /// decides how many extra sections a large wave gets.
        /// </summary>
        int maxEnemyCount = 150;

        [Range(0f,1f)]
        float waveProgress;

        IEnumerator waveRoutine;
        [SerializeField] AnimationCurve waveSpawnRate;
        [SerializeField] int waveSpawnerFrequency = 5;
        [SerializeField] int minWaveSpawnFrequency = 3;
        /// <summary>
        /// Enemy count for each section of the current wave in spawn order; currentWaveSection
        /// indexes it.
        /// </summary>
        [SerializeField] List<int> currentWaveSpawnCounts = new List<int>();
        [SerializeField] int currentWaveSection;
        IEnumerator endOfWaveSequence;
        bool isFeverMode;
        /// <summary>
        /// Enemies still owed by the normal wave when a fever wave interrupted it; 0 means there is
        /// nothing to resume.
        /// </summary>
        int pausedWaveEnemyCount;
        private void Awake()
        {
            // Loaded in Awake so the count is in place before Start builds or resumes a wave.
            SetEnemyCountPerWave(GetEnemyWaveData());
        }

        private void OnEnable()
        {
            EnemyManager.OnSpawnedAllEnemies += HandleSpawnedAllEnemies;
            EnemyManager.OnAllMonstersKilled += HandleAllMonstersKilled;
            LevelManager.OnFeverMode += HandleFeverMode;
            DallaVo.IdleCastle.Views.Monster.OnMonsterDeath += HandleMonsterDeath;
        }

        void HandleMonsterDeath(DallaVo.IdleCastle.Views.Monster monster)
        {
            // Fever kills are not counted, so an interrupted wave's progress is still measured
            // against its own kills.
            if (!isFeverMode)
            {
                AddToCurrentWavekillCount();
            }
        }

        void AddToCurrentWavekillCount()
        {
            SetCurrentWaveKillCount(currentWaveKillCount + 1);
            CalculateWaveProgress();
        }

        void SetCurrentWaveKillCount(int amount)
        {
            currentWaveKillCount = amount;
        }

        void SetWaveProgress(float progress)
        {
            waveProgress = progress;
        }

        void CalculateWaveProgress()
        {
            // The kill count is mapped from the range 0 to enemyCountPerWave onto 0 to 1 by
            // MathTools.Remap, stored, and then broadcast.
            SetWaveProgress(MathTools.Remap(currentWaveKillCount, 0f, enemyCountPerWave, 0f, 1f));
            if (OnWaveProgress != null)
            {
                OnWaveProgress(waveProgress);
            }
        }

        void ResetWaveProgress()
        {
            SetCurrentWaveKillCount(0);
            SetWaveProgress(0);
        }

        void HandleFeverMode()
        {
            // Fever waves hold 350 enemies unless the normal wave is larger than 500, in which
            // case they match it: 620 per wave gives a 620-enemy fever wave, while exactly 500
            // still gives 350.
            if (enemyCountPerWave > 500)
            {
                FeverWave(enemyCountPerWave);
            }
            else
            {
                FeverWave(350);
            }
        }

        void HandleSpawnedAllEnemies()
        {
            
        }

        void HandleAllMonstersKilled()
        {
            // Runs each time EnemyManager reports the current section cleared: after the last
            // section the wave ends, otherwise the next section starts.
            if (IsEndOfWave())
            {
                SetEndOfWaveSequence();
            }
            else
            {
                NextWaveSection();
            }
        }

        private void OnDisable()
        {
            EnemyManager.OnSpawnedAllEnemies -= HandleSpawnedAllEnemies;
            EnemyManager.OnAllMonstersKilled -= HandleAllMonstersKilled;
            LevelManager.OnFeverMode -= HandleFeverMode;
            DallaVo.IdleCastle.Views.Monster.OnMonsterDeath -= HandleMonsterDeath;
        }

        private void Start()
        {
            // Read before any wave is built, because GetWaveSpawnFrequency and GetSpawnValues
            // depend on this cap.
            maxEnemyCount = enemyManager.GetMaxEnemyCount();
            SetCurrentWave(GetWaveData());
            // A saved wave above 0 is rebuilt at its saved size without growing it, with the kill
            // count starting again from 0; a new game goes through CreateNewWave, which grows the
            // count and starts wave 1.
            if (currentWave > 0)
            {
                ResetWaveProgress();
                currentWaveSection = 0;
                CreateWave(enemyCountPerWave);
                enemyManager.SetEnemySpawnerRoutine(currentWaveSpawnCounts[currentWaveSection]);
            }
            else
            {
                CreateNewWave();
            }
        }
        void SetEndOfWaveSequence()
        {
            // Stops a sequence that is still waiting before starting another, so at most one is
            // pending; the stopped one never reaches its wave creation.
            if (endOfWaveSequence != null)
            {
                StopCoroutine(endOfWaveSequence);
                endOfWaveSequence = null;
            }
            endOfWaveSequence = EndOfWaveSequence();
            StartCoroutine(endOfWaveSequence);
        }
        IEnumerator EndOfWaveSequence()
        {
            //Win State
            bool resumePausedWave = false;
            if (isFeverMode)
            {
                if (OnEndOfFeverWave != null)
                {
                    OnEndOfFeverWave.Invoke();
                }
                SetFeverMode(false);
                // Resumes only when the interrupted wave still owed enemies; otherwise a fresh
                // wave follows the fever wave.
                resumePausedWave = GetPausedWave() > 0;
            }
            else
            {
                if (OnEndOfWave != null)
                {
                    OnEndOfWave.Invoke();
                }
            }
            // Three-second pause between the end events and the next spawning.
            yield return new WaitForSeconds(3);
            if (resumePausedWave)
            {
                // The kill count is not reset, so progress continues from where the fever wave
                // broke in: with 40 per wave and 12 killed, 28 were stored, and killing them
                // brings the count back to 40.
                currentWaveSection = 0;
                CreateWave(GetPausedWave());
                // Cleared so a later fever wave's end does not resume this remainder again.
                PauseWave(0);
                enemyManager.SetEnemySpawnerRoutine(currentWaveSpawnCounts[currentWaveSection]);
            }
            else
            {
                CreateNewWave();
            }
        }

        public bool IsEndOfWave()
        {
            // A wave with one section, such as a fever wave, ends after section 0; an empty list
            // also counts as ended, since Count - 1 is then -1.
            if (currentWaveSection >= currentWaveSpawnCounts.Count - 1)
            {
                return true;
            }
            return false;
        }

        public void CreateNewWave()
        {
            // Growing the count before CreateWave sizes the new wave, and SetCurrentWave saves the
            // number and raises OnStartWave before spawning begins; indexing section 0 throws if
            // the wave produced no sections, as it does for a count of 0.
            ResetWaveProgress();
            currentWaveSection = 0;
            IncreaseWaveValues();
            CreateWave(enemyCountPerWave);
            SetCurrentWave(currentWave + 1);
            enemyManager.SetEnemySpawnerRoutine(currentWaveSpawnCounts[currentWaveSection]);
        }

        void SetCurrentWave(int v)
        {
            currentWave = v;
            SetWaveData(currentWave);
            if (OnStartWave != null)
            {
                OnStartWave(currentWave);
            }
        }

        void NextWaveSection()
        {
            // Only reached when IsEndOfWave is false, so the increased index stays inside the
            // list.
            currentWaveSection += 1;
            enemyManager.SetEnemySpawnerRoutine(currentWaveSpawnCounts[currentWaveSection]);
        }

        public void IncreaseWaveValues()
        {
            // Growth is enemyIncreasePerLevel percent rounded up, so it is at least 1 while both
            // values are positive: 15 at 5 percent gives 0.75, rounded to 1, for 16, while 200
            // gives 210. The new count is saved at once.
            int toAdd = Mathf.CeilToInt(enemyCountPerWave / 100f * enemyIncreasePerLevel);
            enemyCountPerWave += toAdd;
            SetEnemyWaveData(enemyCountPerWave);
        }
        

        //not using this but i could for a special ability
        void SetWaveRoutine()
        {
            if (waveRoutine != null)
            {
                StopCoroutine(waveRoutine);
                waveRoutine = null;
            }
            waveRoutine = WaveRoutine();
            StartCoroutine(waveRoutine);
        }
        IEnumerator WaveRoutine()
        {
            // Only waits one second and finishes.
            yield return new WaitForSeconds(1f);
        }

        void SetWaveSpawnFrequency(int frequency)
        {
            waveSpawnerFrequency = frequency;
        }

        void AddToEnemyCountPerWave(int count)
        {
            SetEnemyCountPerWave(enemyCountPerWave + count);
        }

        void SetEnemyCountPerWave(int count)
        {
            enemyCountPerWave = count;
        }

        void PauseWave(int enemiesLeftInWave)
        {
            pausedWaveEnemyCount = enemiesLeftInWave;
        }

        int GetPausedWave()
        {
            return pausedWaveEnemyCount;
        }

        void CreateWave(int enemiesInWave, bool useCurve = true)
        {
            // With the curve, GetSpawnValues splits the total across several sections; without it,
            // as for fever waves, the whole amount becomes one section.
            if (useCurve)
            {
                int spawnFreq = GetWaveSpawnFrequency(enemiesInWave);
                currentWaveSpawnCounts = GetSpawnValues(spawnFreq, enemiesInWave);
            }
            else
            {
                currentWaveSpawnCounts.Clear();
                currentWaveSpawnCounts = new List<int>();
                currentWaveSpawnCounts.Add(enemiesInWave);
            }
        }

        List<int> GetSpawnValues(int spawnFreq, int enemiesInWave)
        {
            List<int> spawnValues = new List<int>();
            Dictionary<int, float> curveRates = new Dictionary<int, float>();
            int enemiesLeft = enemiesInWave;
            // Samples waveSpawnRate at x = i / spawnFreq for each section, so x stays below 1.
            float lerpByValue = 1f / spawnFreq;

            for (int i = 0; i < spawnFreq; i++)
            {
                float xLocation = lerpByValue * i;
                curveRates.Add(i,waveSpawnRate.Evaluate(xLocation));
            }

            List<KeyValuePair<int, float>> descendingKey = curveRates.ToList();
            // Sorts in ascending order of curve value, so the smallest fractions are taken first
            // while the most enemies remain.
            descendingKey.Sort(
                delegate (KeyValuePair<int, float> value1, KeyValuePair<int, float> value2) 
                {

                    return value1.Value.CompareTo(value2.Value);

                }
            );

            int[] spawnArray = new int[descendingKey.Count];

            for (int i = 0; i < descendingKey.Count; i++)
            {
                // Each section takes its fraction of the enemies still left, rounded up and capped
                // at maxEnemyCount; Mathf.Lerp clamps the fraction to 0..1, so a value of 1 or
                // more takes everything left. With 16 enemies and values 0.2, 0.5 and 1: 4 leaves
                // 12, 6 leaves 6, then 6, giving 4, 6, 6. The sum can fall short of enemiesInWave
                // when no value reaches 1 or the cap applies.
                int toSpawn = Mathf.CeilToInt(Mathf.Lerp(0, enemiesLeft, descendingKey[i].Value ));

                if (toSpawn > maxEnemyCount)
                {
                    toSpawn = maxEnemyCount;
                }
                enemiesLeft -= toSpawn;
                spawnArray[descendingKey[i].Key] = toSpawn;
            }

            //put it back how it started so we can retrieve values correctly in our descending function
            descendingKey.Sort(
                delegate (KeyValuePair<int, float> key1, KeyValuePair<int, float> key2)
                {
                    return key1.Key.CompareTo(key2.Key);
                }
            );

            // After sorting by key, descendingKey[i].Key equals i, so this reads spawnArray in
            // section order; empty sections are dropped, which can leave fewer sections than
            // spawnFreq.
            for (int i = 0; i < spawnArray.Length; i++)
            {
                int value = spawnArray[descendingKey[i].Key];
                if (value > 0)
                {
                    spawnValues.Add(value);
                }
            }
            return spawnValues;
        }

        int GetWaveSpawnFrequency(int enemiesInWave)
        {
            int currentWaveSpawnFrequency = 3;

            //more enemies, more waves
            int numberofWaves = Mathf.CeilToInt((float)enemiesInWave / maxEnemyCount);

            if (numberofWaves > 1)
            {
                currentWaveSpawnFrequency += numberofWaves;
            }

            return currentWaveSpawnFrequency;
        }



        public void FeverWave(int feverAmount = 350)
        {
            // The stored remainder is enemyCountPerWave minus the kills so far, e.g. 40 - 12 = 28;
            // the section index resets because the fever wave replaces the section list, and kills
            // stop counting once fever mode is on.
            PauseWave(enemyCountPerWave - currentWaveKillCount);
            currentWaveSection = 0;
            CreateWave(feverAmount, false);
            enemyManager.SetEnemySpawnerRoutine(currentWaveSpawnCounts[currentWaveSection]);
            SetFeverMode(true);
        }

        void SetFeverMode(bool v)
        {
            isFeverMode = v;
        }

        public int GetCurrentWave()
        {
            return currentWave;
        }

        void SetWaveData(int data)
        {
            // Written on every SetCurrentWave and read back in Start, where 0 means a new game.
            PlayerPrefs.SetInt("Wave", data);
        }

        int GetWaveData()
        {
            return PlayerPrefs.GetInt("Wave", 0);
        }


        void SetEnemyWaveData(int data)
        {
            PlayerPrefs.SetInt("Enemy_Wave_Count", data);
        }
        /// <summary>
        /// Saved per-wave enemy count, defaulting to 15 when nothing is stored.
        /// </summary>
        public int GetEnemyWaveData()
        {
            return PlayerPrefs.GetInt("Enemy_Wave_Count", 15);
        }
    }
}
