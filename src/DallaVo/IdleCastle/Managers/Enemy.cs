	/*
	 * Spawns and tracks monsters around configured spawn points. Each new monster is a boss,
	 * special or regular prefab chosen by wave state and chance, then given the shared health
	 * value, a random Undead weapon and the castle perimeter radius. A coroutine spawns a fixed
	 * count of enemies per wave stage, spacing them out and holding while the live count is at the
	 * cap. When the count is spent it raises OnSpawnedAllEnemies. Deaths reported by Monster
	 * shrink the live list, and OnAllMonstersKilled fires when it empties.
	 */
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using DallaVo.IdleCastle.Views;
	using DallaVo.IdleCastle.Enums;

	namespace DallaVo.IdleCastle.Managers 
	{

		public class EnemyManager : MonoBehaviour {
		public delegate void SetMonsterValueAction(int value);
		public static event SetMonsterValueAction OnSetMonsterValue;

		public delegate void KilledAllMonstersAction();
		public static event KilledAllMonstersAction OnAllMonstersKilled;

		public delegate void SpawnedAllRequestedEnemiesAction();
		public static event SpawnedAllRequestedEnemiesAction OnSpawnedAllEnemies;

		[SerializeField] private WeaponsManager weaponsManager;
		[SerializeField] private WaveManager waveManager;

		[SerializeField] private int maxMonsterCount = 100;
		[SerializeField] private int monsterValue = 100;

		[Tooltip ("Spawn rate in seconds")]
		[SerializeField] private float monsterSpawnRate = 10f;
		[Tooltip ("chance 0 - 100")]
		[SerializeField] private float specialSpawnChance = 5f;
		[SerializeField] private float globalHealthValue;
		private int enemiesLeftToSpawnInWaveStage;


		[SerializeField] private List<Monster> currentMonsters = new List<Monster> ();

		[SerializeField] private Transform[] spawnPositions;
		[SerializeField] private float spawnRadiusX;
		[SerializeField] private float spawnRadiusZ;

		[SerializeField] private GameObject[] monsterPrefabs;
		[SerializeField] private GameObject[] specialMonsterPrefabs;
		[SerializeField] private GameObject[] bossPrefabs;

		/// <summary>
		/// Stays 30 until CastleManager raises OnUpdatedCastlePerimeterRadius; monsters spawned
		/// before that get 30.
		/// </summary>
		private float castlePerimeterRadius = 30f;

		/// <summary>
		/// Allows one boss per EnemySpawnerRoutine run: the run sets it true and the first boss
		/// spawn sets it false.
		/// </summary>
		private bool canSpawnBoss = true;

		private IEnumerator continuousMonsterSpawnerRoutine;
		private IEnumerator enemySpawnerRoutine;

		void OnEnable() {
			LevelManager.OnGlobalMonsterHealthChange += HandleMonsterHealthChange;
			LevelManager.OnSetMonsterSpawnRate += HandleEnemySpawnRateChange;
			CastleManager.OnUpdatedCastlePerimeterRadius += HandleCastlePerimeterUpdate;
			Monster.OnMonsterDeath += HandleMonsterDeath;
		}

		private void HandleEnemySpawnRateChange (float rate)
		{
			SetSpawnRate (rate);
		}

		private void HandleMonsterHealthChange (float amount)
		{
			SetGlobalHealthValue (amount);
		}

		private void HandleMonsterDeath (Monster monster)
		{
			RemoveMonster (monster);
		}

		private void HandleCastlePerimeterUpdate (float radius)
		{
			castlePerimeterRadius = radius;
		}

		void OnDisable() {
			LevelManager.OnGlobalMonsterHealthChange -= HandleMonsterHealthChange;
			LevelManager.OnSetMonsterSpawnRate -= HandleEnemySpawnRateChange;
			CastleManager.OnUpdatedCastlePerimeterRadius -= HandleCastlePerimeterUpdate;
			Monster.OnMonsterDeath -= HandleMonsterDeath;
		}

		void Start() 
		{
		}			

		public void CreateNewMonster() 
		{
			Vector3 spawnPosition = GetSpawnPosition();
			GameObject newMonster = null;

			// A boss appears only at wave end and once fewer than 10 enemies are left to spawn.
			// With 25 queued, that is when the counter has dropped to 9 or less. Bosses always use
			// spawn point 0.
			if (waveManager.IsEndOfWave() && CanSpawnBoss () && GetEnemiesLeftInWaveStage() < 10) {
				newMonster = GetRandomBossEnemy ();
				spawnPosition = GetSpawnPosition (0);
				SetCanSpawnBoss (false);
			}

			if (newMonster == null) {
				if (CheckForSpecial ()) {
					newMonster = GetRandomSpecialMonster ();
				} else {
					newMonster = GetRandomMonster ();
				}
			}

			// Health is the same globalHealthValue for bosses, specials and regular monsters.
			Monster monster = Instantiate (newMonster, spawnPosition, Quaternion.identity).GetComponent<Monster> ();			
			monster.SetHealth (globalHealthValue);

			List<Weapon> weapons = weaponsManager.GetWeaponsOfFaction (Faction.Undead);

			monster.EquipWeapon (weaponsManager.GetRandomWeapon<Weapon>(weapons));

			monster.SetPerimeterRadius (castlePerimeterRadius);
			currentMonsters.Add (monster);
		}

		private bool CheckForSpecial() 
		{
			// The int overload returns 0 to 99, so with specialSpawnChance 5 the values 0 to 4
			// pass: 5 rolls in 100.
			if (Random.Range(0, 100) < specialSpawnChance) {
				return true;
			}

			return false;		
		}

		private Vector3 GetSpawnPosition() 
		{
			int spawnElement = Random.Range (0, spawnPositions.Length);
			return GetSpawnPosition (spawnElement);
		}

		/// <summary>
		/// Offsets the point by up to ±spawnRadiusX along the spawn transform's right axis and
		/// ±spawnRadiusZ along its forward axis, giving a rectangle aligned to that transform.
		/// </summary>
		private Vector3 GetSpawnPosition(int element)
		{
			Transform resultSpawnPosition = spawnPositions[element];
			float x = Random.Range(-spawnRadiusX, spawnRadiusX);
			float z = Random.Range(-spawnRadiusZ, spawnRadiusZ);
			return (resultSpawnPosition.right * x) + (resultSpawnPosition.forward * z) + resultSpawnPosition.position;
		}	

		private GameObject GetRandomMonster () 
		{
			return monsterPrefabs [Random.Range (0, monsterPrefabs.Length)];
		}

		private GameObject GetRandomSpecialMonster ()
		{
			return specialMonsterPrefabs [Random.Range (0, specialMonsterPrefabs.Length)];
		}

		private GameObject GetRandomBossEnemy ()
		{
			return bossPrefabs [Random.Range (0, bossPrefabs.Length)];
		}

		public void SetMonsterValue (int value)
		{
			monsterValue = value;
			if (OnSetMonsterValue != null) {
				OnSetMonsterValue (monsterValue);
			}
		}

		public int GetMonsterValue()
		{
			return monsterValue;
		}

		/// <summary>
		/// A running spawner is stopped without raising OnSpawnedAllEnemies, so only a run that
		/// ends on its own reports completion.
		/// </summary>
		public void SetEnemySpawnerRoutine (int enemies)
		{
			if (enemySpawnerRoutine != null) {				
				StopCoroutine (enemySpawnerRoutine);
				enemySpawnerRoutine = null;
			}

			enemySpawnerRoutine = EnemySpawnerRoutine (enemies);
			StartCoroutine (enemySpawnerRoutine);
		}

		/// <summary>
		/// Each pass waits one frame plus 0.2 seconds. At the monster cap it spawns nothing and
		/// leaves the counter unchanged, so the run waits until deaths make room. With 0 enemies
		/// the loop is skipped and OnSpawnedAllEnemies fires at once.
		/// </summary>
		private IEnumerator EnemySpawnerRoutine (int enemies)
		{
			SetEnemiesLeftInWaveStage (enemies);
			SetCanSpawnBoss (true);
			while (GetEnemiesLeftInWaveStage () > 0) {
				yield return null;
				yield return new WaitForSeconds (0.2f);
				if (currentMonsters.Count < maxMonsterCount) {
					CreateNewMonster ();
					SetEnemiesLeftInWaveStage (GetEnemiesLeftInWaveStage () - 1);
				}
			}	

			// The field still holds this coroutine, so the stop call ends it and then raises the
			// event.
			StopEnemySpawnerRoutine ();
		}

		private void StopEnemySpawnerRoutine ()
		{
			if (enemySpawnerRoutine != null) {				
				StopCoroutine (enemySpawnerRoutine);
				enemySpawnerRoutine = null;
				if (OnSpawnedAllEnemies != null) {
					OnSpawnedAllEnemies ();
				}
			}
		}

		private void SetContinuousMonsterSpawnerRoutine ()
		{
			if (continuousMonsterSpawnerRoutine != null) {				
				StopCoroutine (continuousMonsterSpawnerRoutine);
				continuousMonsterSpawnerRoutine = null;
			}

			continuousMonsterSpawnerRoutine = ContinuousMonsterSpawnerRoutine ();
			StartCoroutine (continuousMonsterSpawnerRoutine);
		}

		/// <summary>
		/// Runs one spawn cycle and then replaces itself with a fresh coroutine through
		/// SetContinuousMonsterSpawnerRoutine, so it repeats every monsterSpawnRate seconds until
		/// stopped.
		/// </summary>
		private IEnumerator ContinuousMonsterSpawnerRoutine ()
		{
			yield return new WaitForSeconds (monsterSpawnRate);
			if (currentMonsters.Count < maxMonsterCount) {
				CreateNewMonster ();
			}

			SetContinuousMonsterSpawnerRoutine ();
		}

		public List<Monster> GetCurrentMonsters ()
		{
			return currentMonsters;
		}

		/// <summary>
		/// Fires whenever the list is empty after the removal, even if the monster was not in the
		/// list and it was already empty.
		/// </summary>
		public void RemoveMonster (Monster monster)
		{
			currentMonsters.Remove (monster);
			if (currentMonsters.Count == 0) {
				if (OnAllMonstersKilled != null) {
					OnAllMonstersKilled ();
				}
			}			
		}

		public void SetGlobalHealthValue (float value)
		{
			globalHealthValue = value;
		}

		public float GetGlobalHealthValue()
		{
			return globalHealthValue;
		}

		public void SetSpawnRate (float rate)
		{
			// Zero or negative rates become 0.1 seconds.
			if (rate <= 0f) {
				monsterSpawnRate = 0.1f;
				return;
			}
			monsterSpawnRate = rate;			
		}

		public float GetSpawnRate()
		{
			return monsterSpawnRate;
		}			

		public int GetMaxEnemyCount() {
			return maxMonsterCount;
		}

		public void SetMaxEnemyCount(int count) 
		{
			maxMonsterCount = count;
		}

		public void SetCanSpawnBoss (bool v)
		{
			canSpawnBoss = v;
		}

		public bool CanSpawnBoss ()
		{
			return canSpawnBoss;
		}

		public void SetEnemiesLeftInWaveStage (int amount)
		{
			enemiesLeftToSpawnInWaveStage = amount;
		}

		public int GetEnemiesLeftInWaveStage ()
		{
			return enemiesLeftToSpawnInWaveStage;
		}
	}	
}
