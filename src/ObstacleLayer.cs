/*
 * Spawns the dandelion collectibles of one layer and scrolls them. AddLine is a coroutine that
 * runs while the flyer runs. At each step it waits for the game position to advance by a fixed
 * distance, then either leaves a gap or spawns the next dandelion of the current pattern (line,
 * sine wave, zigzag, single or prefab group), keeping pattern state in locals across steps.
 * Everything it spawns goes into m_obstacles, the same list that AddObstacle fills. Update walks
 * that list each unpaused frame to move obstacles left and drop those past x -35. RandomMode picks
 * patterns from cumulative weights in modeChances and shifts those weights after each pick, so
 * recently picked patterns become less likely.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObstacleLayer : MonoBehaviour {

	/// <summary>
	/// The values are one higher than the modeChances indices because none comes first, so callers
	/// subtract one to get an index.
	/// </summary>
	public enum SpawnMode { none, line, sinus, zigzag, solo, group };
	/// <summary>
	/// Says which part of a sine pattern is drawn with a flattened amplitude.
	/// </summary>
	private enum Streched { none, firstHalf, secondHalf, full };
	public enum GroupType { triangle, square, oval, circle};
	
	[SerializeField]
	private Transform		m_dandelionTarget;
	[SerializeField]
	private float			m_layerSpeedFactor = 1;
	
	[SerializeField]
	private bool			m_moveY;
	/// <summary>
	/// Any nonzero value turns off the removal of obstacles that pass x -35 in Update; movement is
	/// the same either way.
	/// </summary>
	[SerializeField]
	private int				m_stopAtXPos;
	/// <summary>
	/// Sine phase; the sinus case subtracts 2π from it to keep freq times the x position plus the
	/// phase at most 2π.
	/// </summary>
	private float			m_offset;
	/// <summary>
	/// Distance counter, advanced by one spawn spacing per AddLine step and fed into the sine
	/// formulas.
	/// </summary>
	private float			m_dandelionXPosition;
	/// <summary>
	/// Input range of ComputeY; heights outside it are clamped before they are mapped to screen
	/// heights.
	/// </summary>
	private static float	m_maxY = 3600.0f;
	private static float	m_minY = 360.0f;
	
	public bool				m_setToBackgroundSpeed;
	
	//array holding the chances for spawn modes (0-200 equals percent)
	private int[]			modeChances = new int[]{ 210, 210, 210, 160, 210 };
	
	/// <summary>
	/// Every obstacle that Update moves, whether added through AddObstacle or spawned by AddLine.
	/// </summary>
	private List<ObstacleObject> m_obstacles = new List<ObstacleObject>();
	/// <summary>
	/// Game position that the next AddLine step waits for; it is static, so all layers share it.
	/// </summary>
	private static float	m_nextDandelionPos = 0;
	
	/// <summary>
	/// Asks each non-null obstacle to destroy itself; the list itself is left unchanged.
	/// </summary>
	public void DeleteAll() {
		foreach (ObstacleObject obstacle in m_obstacles) {
			if (obstacle != null) {
				obstacle.DestroyDelayed();		
			}
		}
	}
	
	/// <summary>
	/// Detaches the obstacle before removing it; an obstacle that is not in the list is only
	/// unparented.
	/// </summary>
	public void Remove(ObstacleObject obstacle) {
		obstacle.transform.parent = null;
		if (m_obstacles.Contains(obstacle)) {
			m_obstacles.Remove(obstacle);
		}
	}
	
	/// <summary>
	/// Clears the tag of every obstacle that still exists.
	/// </summary>
	public void ChangeTag() {
		foreach (ObstacleObject obstacle in m_obstacles) {
			if (obstacle != null && obstacle.transform != null) {
				obstacle.transform.tag = string.Empty;
			}
		}
	}
	
	/// <summary>
	/// A null obstacle is ignored. Init runs last, so the obstacle already has its parent and
	/// m_layer when it initializes.
	/// </summary>
	public void AddObstacle(ObstacleObject obstacle, float yPos=0, float xOffset=0) {
		if (obstacle == null) { return; }
		obstacle.transform.parent = transform;
		obstacle.m_layer = this;
		m_obstacles.Add(obstacle);
		obstacle.Init(yPos, xOffset);
	}
	
	/// <summary>
	/// Matches by runtime type, so subclasses of T are included; the order follows m_obstacles.
	/// </summary>
	public List<T> GetObstacle<T>() where T: ObstacleObject {
		var obstacles = new List<T>();
		foreach (ObstacleObject obj in m_obstacles) {
			if (obj is T) {
				obstacles.Add((T)obj);
			}
		}
		return obstacles;
	}
	
	/// <summary>
	/// Each step waits until GamePos reaches m_nextDandelionPos, so spacing follows the distance
	/// travelled, not time. showDandelion alternates between runs of a pattern and breaks; the
	/// locals below hold the pattern state and are reset when a run ends.
	/// </summary>
	public IEnumerator AddLine(GameObject dandelion, bool withStart, bool easyMode) {
		SpawnMode mode = SpawnMode.none;
		SpawnMode lastMode = SpawnMode.none;
		SpawnMode lastMode2 = SpawnMode.none;
		bool forceNextMode = false;
		float randomY = 0.0f;
		int randomLength = 0;
		int currentLineLength = 0;
		int count = 0;
		Streched strechType = Streched.none;
		float adjustment = 0.0f;
		int zigzagHeight = 0;
		bool upwards = true;
		float lastY = 0.0f;
		GroupType type = GroupType.triangle;
		GameObject toSpawnPrefab = null; //important for laywer with multiple objects
		
		// Streaks start fresh for this coroutine; curStreakNum gives every dandelion of one run
		// the same streak.
		StreakContainer.Instance.ResetStreaks();
		StreakContainer.Instance.DestroyStreak(-1, false);
		int curStreakNum = 0;
		
		m_nextDandelionPos = 0;
		
		bool nextBlowballStart = true;
				
		while (Flyer.Instance.FlyerRunning) {
			
			// This is never changed, so the inner loop runs until the flyer stops.
			var stopGamePos = float.PositiveInfinity;
			
			float freq = UnityEngine.Random.Range(0.05f, 0.1f);
			float amp = UnityEngine.Random.Range(1700f, 2000f);
			float currentOffset = UnityEngine.Random.Range(-700f, 700f);
			
			// Start height for the sine formula; the first sinus step overwrites it, and each
			// break step computes it again.
			float y = 1400f + currentOffset + amp * (1f + Mathf.Sin(freq * m_dandelionXPosition + m_offset)) / 2f + 800f * (1f + Mathf.Sin(currentOffset * m_dandelionXPosition + m_offset)) / 2f;
			
			var startTime = Time.time;
			var startGamePos = GamePlayMain.Instance.GamePos;
			
			bool showDandelion = false;
			int dandelionsInLine = 0;
			// The first step fires as soon as the game position moves past its current value.
			m_nextDandelionPos = GamePlayMain.Instance.GamePos+0.01f;
			
			Dandelion dandel = null;
			
			while (GamePlayMain.Instance.GamePos < stopGamePos && Flyer.Instance.FlyerRunning) {
				
				// position based on distance travelled in the game
				while (GamePlayMain.Instance.GamePos < m_nextDandelionPos) {
					yield return new WaitForEndOfFrame();
				}
				
				startTime = Time.time;
				startGamePos = GamePlayMain.Instance.GamePos;
				// Spawn spacing in game distance; each step also adds it to m_dandelionXPosition.
				var positionOffset = GameConstants.DandelionsDistInGroupe;

				//SPAWN DANDELIONS
				//decide which mode of dandelions is used
				m_nextDandelionPos = GamePlayMain.Instance.GamePos+positionOffset;				
				// A new pattern is chosen only at the first step of a run, when mode has been
				// reset to none.
				if (showDandelion) {
					if (mode == SpawnMode.none) {
						
						// take the spawnmode number from game settings if it's set from there
						if (Root.Instance.spawnMode != SpawnMode.none) {
							mode = Root.Instance.spawnMode;
						}
						// if not the mode is chosen randomly
						else {
							// Both history entries start as none, so (int)none-1 = -1 disables
							// nothing; after line, line the index 0 bars line.
							if (lastMode2 == lastMode) {
								mode = RandomMode((int)(lastMode2)-1);//dont allow the same mode 3 times in a row (-1 fixes the increased "none" start value)
							} else if (lastMode == SpawnMode.solo) {
								mode = RandomMode(3); //dont allow solo right after a solo
							} else {
								mode = RandomMode();
							}
						}
						
						if (mode == SpawnMode.sinus) {
							//number indicates how many dandelions the streched part will have
							do {
								// The rejection loop keeps only even lengths, so randomLength/2
								// splits the pattern into equal halves.
								randomLength = UnityEngine.Random.Range(GameConstants.CollectibleSinusMinLength, GameConstants.CollectibleSinusMaxLength+1);
							} while(randomLength%2 > 0);
						
							// Uniform over the four Streched values.
							strechType = (Streched)UnityEngine.Random.Range(0, 4);
						} else if (mode == SpawnMode.line || mode == SpawnMode.solo) {
							randomY = UnityEngine.Random.Range(GameConstants.PBCharMinPosY, GameConstants.PBCharMaxPosY);
							// Easy mode mirrors heights below zero into the upper half.
							if (randomY < 0 && easyMode) {
								randomY = -randomY;
							}
						} else if (mode == SpawnMode.zigzag) {
							if (Root.Instance.affectZigzagSpawning) {
								
								if (Root.Instance.zigzagMaxHeight < Root.Instance.zigzagMinHeight) {
									UnityEngine.Debugging.Error("Zig-Zag max height can not be smaller than min height!\nPlease fix this issue in the inspector before unpausing the game!");
									// Pauses the editor; zigzagHeight, randomY and randomLength
									// then keep their previous values for this pattern.
									UnityEngine.Debug.Break();
								}
								
								else if (Root.Instance.zigzagMaxLength < Root.Instance.zigzagMinLength) {
									UnityEngine.Debugging.Error("Zig-Zag max length can not be small than min length!\nPlease fix this issue in the inspector before unpausing the game!");
									UnityEngine.Debug.Break();
								}
								
								else {
									zigzagHeight = UnityEngine.Random.Range(Root.Instance.zigzagMinHeight, Root.Instance.zigzagMaxHeight+1);
									// Shrinking the range by zigzagHeight keeps every peak and
									// trough inside the allowed heights, since each step moves one
									// unit.
									randomY = UnityEngine.Random.Range(GameConstants.PBCharMinPosY+zigzagHeight, GameConstants.PBCharMaxPosY-zigzagHeight);
									if (randomY < 0 && easyMode) {
										randomY = -randomY;
									}
									randomLength = UnityEngine.Random.Range(Root.Instance.zigzagMinLength, Root.Instance.zigzagMaxLength+1);									
								}
														
							} else {
								zigzagHeight = UnityEngine.Random.Range(GameConstants.CollectibleZigZagMinHeight, GameConstants.CollectibleZigZagMaxHeight+1);
								randomY = UnityEngine.Random.Range(GameConstants.PBCharMinPosY+zigzagHeight, GameConstants.PBCharMaxPosY-zigzagHeight);
								if (randomY < 0 && easyMode) {
									randomY = -randomY;
								}
								//the number indicates how many dandelions will be spawned in this pattern
								randomLength = UnityEngine.Random.Range(1, 5);
							}
						} else if (mode == SpawnMode.group) {
							//the number indicates how many times the group will last
							randomLength = UnityEngine.Random.Range(GameConstants.CollectibleGroupMinLength, GameConstants.CollectibleGroupMaxLength+1);
							//added four because of the new circle type
							type = (GroupType)UnityEngine.Random.Range(0, 4);
							if (type == GroupType.triangle) {
								// A size of 2, 3 or 4 selects the small, medium or large prefab.
								int size = UnityEngine.Random.Range(2, 5);
								if (size == 2) {
									toSpawnPrefab = Root.Instance.triangleS;
								} else if (size == 3) {
									toSpawnPrefab = Root.Instance.triangleM;
								} else if (size == 4) {
									toSpawnPrefab = Root.Instance.triangleL;
								}
								// Integer division: sizes 2 and 3 shrink the range by 1, size 4 by
								// 2.
								randomY = UnityEngine.Random.Range(GameConstants.PBCharMinPosY+size/2, GameConstants.PBCharMaxPosY-size/2);
							} else if (type == GroupType.square) {
								int size = UnityEngine.Random.Range(2, 5);
								if (size == 2) {
									toSpawnPrefab = Root.Instance.lineS;
								} else if (size == 3) {
									toSpawnPrefab = Root.Instance.lineM;
								} else if (size == 4) {
									toSpawnPrefab = Root.Instance.lineL;
								}
								randomY = UnityEngine.Random.Range(GameConstants.PBCharMinPosY+size/2, GameConstants.PBCharMaxPosY-size/2);
							} else if (type == GroupType.oval) {
								// Oval sets no prefab here; the group case chooses line prefabs
								// step by step.
								randomY = UnityEngine.Random.Range(-4.5f, 3.8f);
							} else if (type == GroupType.circle) {
								toSpawnPrefab = Root.Instance.circle;
								randomY = UnityEngine.Random.Range(-4.5f, 3.8f);
							}
						}
						// History for the repeat checks above.
						lastMode2 = lastMode;
						lastMode = mode;
					}
					
					// Group patterns create their dandelions from prefabs, so dandel is created
					// here only for the other modes.
					if (mode != SpawnMode.group) {
						dandel = UnityEngine.Object.Instantiate(dandelion).GetComponent<Dandelion>();
						dandel.m_target = m_dandelionTarget;
						dandel.transform.parent = transform;
						m_obstacles.Add(dandel);
					}
					
					// spawn dandelions according to the mode
					switch (mode) {
					case SpawnMode.line:
						//-6 to 5.3
						dandel.InitLine(25f, randomY);
						dandel.streakNum = curStreakNum;
						StreakContainer.Instance.AddToStreak(dandel);
						// The chance to end the line is 10% at the minimum length and rises 10%
						// per extra dandelion, e.g. min+2 gives 30%; at the maximum the run always
						// ends.
						currentLineLength++;
						//dandelion every 3 to 7 dandelions
						if (currentLineLength >= GameConstants.CollectibleLineMinLength && currentLineLength < GameConstants.CollectibleLineMaxLength) {
							//chance for new dandelion increases
							forceNextMode = (UnityEngine.Random.value < (0.1f + (0.1f*(currentLineLength-GameConstants.CollectibleLineMinLength))));
						} else if (currentLineLength >= GameConstants.CollectibleLineMaxLength) {
							forceNextMode = true;
						}
						break;
					
					case SpawnMode.sinus:
						// Wraps the phase so the sine argument stays at most 2π; m_offset only
						// ever decreases.
						while (freq * m_dandelionXPosition + m_offset > 2f * Mathf.PI) {
							m_offset -= 2f * Mathf.PI;							
						}

						var filteredOffsetX = freq * m_dandelionXPosition + m_offset;
						
						// Unstretched part: the full-amplitude sine. Mathf.Lerp clamps t to 1, so
						// y becomes the target value itself.
						if (strechType == Streched.none || (strechType == Streched.firstHalf && currentLineLength >=  randomLength/2) ||(strechType == Streched.secondHalf && currentLineLength < randomLength/2)) {
							y = Mathf.Lerp(y, 1000f + currentOffset + amp * (1f + Mathf.Sin(filteredOffsetX))/2f, 1.3f);
						} else if (strechType == Streched.full || (strechType == Streched.firstHalf && currentLineLength < randomLength/2) ||(strechType == Streched.secondHalf && currentLineLength >= randomLength/2)) {
							//factor shortens the middle part
							//the higher this stretching factor the nicer you see the stretching and how you stretch trough it but the sinus shape will change slightly
							var stretchingFactor = 2f;
							// Dividing the sine term by the factor halves the swing around the
							// midline.
							y = Mathf.Lerp(y, 1000f + currentOffset + amp * (1f + Mathf.Sin(filteredOffsetX)/stretchingFactor)/2f, 1.3f);
						}
						
						float spawnedY = ComputeY(y, easyMode);
						float nextY = 0.0f;
						// At the midpoint, nextY is the other half's curve at the same phase.
						if (currentLineLength == randomLength/2) {
							//current y for stretch
							float spawnY2 = 0;
							if (strechType == Streched.firstHalf) {
								spawnY2 = Mathf.Lerp(y, 1000.0f + currentOffset + amp*(1f+Mathf.Sin(filteredOffsetX)/2f)/2f, 1.3f);
							} else if (strechType == Streched.secondHalf) {
								spawnY2 = Mathf.Lerp(y, 1000.0f + currentOffset + amp*(1f+Mathf.Sin(filteredOffsetX))/2f, 1.3f);
							}
							nextY = ComputeY(spawnY2, easyMode);
						}
						if (strechType == Streched.firstHalf || strechType == Streched.secondHalf) {
							if (currentLineLength == randomLength/2) {
								// The gap between the two curves is added to this height and every
								// later one so the halves join; it is reset when the run ends.
								adjustment = (nextY-spawnedY);
							}
						}
						float randY = Mathf.Clamp(spawnedY + adjustment, GameConstants.PBCharMinPosY, GameConstants.PBCharMaxPosY);
						dandel.InitLine(25f, randY);
						dandel.streakNum = curStreakNum;
						StreakContainer.Instance.AddToStreak(dandel);
						currentLineLength++;
						//dandelion every x dandelions
						if (currentLineLength > randomLength) {
							forceNextMode = true;
						}
						break;
					
					case SpawnMode.zigzag:
						//-6 to 5.3
						if (currentLineLength == 0) {
							upwards = (UnityEngine.Random.value < 0.5f);
							currentLineLength++;
						} else if (upwards) {
							randomY = lastY + 1.0f;
							count++;
						} else if (!upwards) {
							randomY = lastY - 1.0f;
							count++;
						}
						
						dandel.InitLine(25f, randomY);
						dandel.streakNum = curStreakNum;
						StreakContainer.Instance.AddToStreak(dandel);

						lastY = randomY;
						if (count == zigzagHeight) {
							upwards = !upwards;
							count = 0;
							currentLineLength++;
						}
						
						// Example: height 2 and length 1 spawn at y, y+1 and y+2, then flip with
						// currentLineLength 2, which ends the run.
						if (currentLineLength > randomLength) {
							forceNextMode = true;
						}
						break;
					
					case SpawnMode.solo:
						dandel.InitLine(25f, randomY);
						// A solo run always has exactly one dandelion.
						forceNextMode = true;
						break;
					
					case SpawnMode.group:
						if (type == GroupType.triangle) {
							// The random rotation turns the whole triangle; the children are set
							// upright after they are moved to this layer.
							GameObject group = UnityEngine.Object.Instantiate(toSpawnPrefab, new Vector3(25f, randomY, -5.5f), Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)));
							Dandelion[] dandliones = group.GetComponentsInChildren<Dandelion>();
							foreach (var dand in dandliones) {
								dand.m_target = m_dandelionTarget;
								dand.transform.parent = transform;
								dand.transform.rotation = Quaternion.Euler(0, 0, 0);
								m_obstacles.Add(dand);
								//Jitter the dandelion
								dand.InitLine(RandPos(dand.transform.position.x), RandPos(dand.transform.position.y));								
							}
							// Only the template root is destroyed; its dandelions now sit under
							// this layer.
							UnityEngine.Object.Destroy(group);
							forceNextMode = true;
						} else if (type == GroupType.circle) {
							GameObject group = UnityEngine.Object.Instantiate(toSpawnPrefab, new Vector3(25f, randomY, -5.5f), Quaternion.Euler(Vector3.zero));
							Dandelion[] dandliones = group.GetComponentsInChildren<Dandelion>();
							foreach (var dand in dandliones) {
								//Do not move circledandeliones yet
								dand.m_target = m_dandelionTarget;
								dand.transform.parent = transform;
								m_obstacles.Add(dand);
							}
							UnityEngine.Object.Destroy(group);
							forceNextMode = true;
							// The right-swipe tutorial is marked and shown the first time a circle
							// appears while it is still due.
							if (PusteblumePrefs.Instance.ShowTutorial(Tutorial.RightSwipe)) {
								PusteblumePrefs.Instance.SetTutorialShown(Tutorial.RightSwipe);
								GamePlayMain.Instance.ShowTutorial(Tutorial.RightSwipe);
							}
						} else if (type == GroupType.square) {
							// Spawns randomLength+1 copies, one per step; then a step that spawns
							// nothing ends the run.
							if (currentLineLength < randomLength+1) {
								var group = UnityEngine.Object.Instantiate(toSpawnPrefab, new Vector3(25f, randomY, -5.5f), Quaternion.Euler(0, 0, 0));
								Dandelion[] dandliones = group.GetComponentsInChildren<Dandelion>();
								foreach (var dand in dandliones) {
									dand.m_target = m_dandelionTarget;
									dand.transform.parent = transform;
									m_obstacles.Add(dand);
									//Jitter the dandelion
									dand.InitLine(RandPos(dand.transform.position.x), RandPos(dand.transform.position.y));
								}
								
								UnityEngine.Object.Destroy(group);							
							} else {
								forceNextMode = true;
							}
						} else if (type == GroupType.oval) {
							// An oval is built from a small line at the start, randomLength medium
							// lines, and a closing small line on the last step.
							if (currentLineLength == 0) {
								toSpawnPrefab = Root.Instance.lineS;
							}else if (currentLineLength > 0 && currentLineLength < randomLength+1) {
								toSpawnPrefab = Root.Instance.lineM;
							}else {
								toSpawnPrefab = Root.Instance.lineS;
								forceNextMode = true;
							}
							GameObject group = UnityEngine.Object.Instantiate(toSpawnPrefab, new Vector3(25f, randomY, -5.5f), Quaternion.Euler(0, 0, 0));
							Dandelion[] dandliones = group.GetComponentsInChildren<Dandelion>();
							foreach (var dand in dandliones) {
								dand.m_target = m_dandelionTarget;
								dand.transform.parent = transform;
								m_obstacles.Add(dand);
								//Jitter the dandelion
								dand.InitLine(RandPos(dand.transform.position.x), RandPos(dand.transform.position.y));
							}
							
							UnityEngine.Object.Destroy(group);
							
						}
						currentLineLength++;
					break;
					}
					
					// The first non-group dandelion after a run end, or the first of the
					// coroutine, becomes a start blowball; groups leave the flag set for the next
					// non-group run.
					if (nextBlowballStart) {
						if (mode != SpawnMode.group) {
							var blowballCollider = dandel.GetComponent<BlowballCollider>();
							if (blowballCollider) {
								blowballCollider.m_Type = BlowballType.Start;
							}
							nextBlowballStart = false;
						}
					}
				
				} else {
					//decide the position where the next dandelion will be spawned
					freq = UnityEngine.Random.Range(0.05f, 0.1f);
					amp = UnityEngine.Random.Range(1700f, 2000f);
					currentOffset = UnityEngine.Random.Range(-700f, 700f);

					y = 1400f + currentOffset + amp * (1f + Mathf.Sin(freq * m_dandelionXPosition + m_offset)) / 2f + 800f * (1f + Mathf.Sin(currentOffset * m_dandelionXPosition + m_offset)) / 2f;
				}
				
				//decide if there will be a break or not
				if (forceNextMode || (dandelionsInLine > 3 && !showDandelion && UnityEngine.Random.value < 0.2f) || (dandelionsInLine > 6 && !showDandelion)) {
					// The last dandelion of a non-group run becomes an end blowball.
					if (showDandelion && dandel != null) {
						if (mode != SpawnMode.group) {
							var blowballCollider = dandel.GetComponent<BlowballCollider>();
							if (blowballCollider) {
								blowballCollider.m_Type = BlowballType.End;
							}
							nextBlowballStart = true;
						}
					}
					dandelionsInLine = 0;
					showDandelion = !showDandelion;
					// Entering a break resets the pattern state and moves on to a new streak
					// number.
					if (!showDandelion) {
						mode = SpawnMode.none;
						forceNextMode = false;
						currentLineLength = 0;
						count = 0;
						adjustment = 0.0f;
						curStreakNum++;
					}
				}
				
				dandelionsInLine++;
				m_dandelionXPosition += positionOffset;
			}
		}	
	}
	
	/// <summary>
	/// The dandelion is not parented or added to m_obstacles, so Update never moves or removes it.
	/// </summary>
	public Dandelion SpawnDandelion(GameObject dandelion, float x, float y) {
		var obj = UnityEngine.Object.Instantiate(dandelion).GetComponent<Dandelion>();
		obj.m_target = m_dandelionTarget;
		
		obj.InitLine(x, y);
		return obj;
	}
	
	/// <summary>
	/// The phase restarts at zero when the layer starts.
	/// </summary>
	void Start() {
		m_offset = 0;
	}

	// Update is called once per frame
	void Update() {

		// While the game is paused, nothing moves or is removed.
		if (GamePlayMain.Instance.m_Pause) {
			return;
		}

		var toRemove = new List<ObstacleObject>();
		var currentBackgoundSpeed = 0.0f;
		var halvedBackgoundSpeed = 0.0f;
		if (m_setToBackgroundSpeed) {
			// In background-speed mode, every obstacle uses the same speed.
			currentBackgoundSpeed = -ScrollingBackground.Instance.m_scrollSpeed;
			halvedBackgoundSpeed = currentBackgoundSpeed;
		} else {
			// The speeds are negated so obstacles move left; 0.01 scales the witch speed,
			// multiplied by the layer factor.
			currentBackgoundSpeed = -((WitchController.Instance.CurrentSpeed * m_layerSpeedFactor) * 0.01f);
			halvedBackgoundSpeed = -((WitchController.Instance.HalvedSpeed * m_layerSpeedFactor) * 0.01f);
		}
		
		//move obstacles
		foreach (ObstacleObject obstacle in m_obstacles) {
			if (obstacle != null) {
				//If the stopXPos is not set just move like always
				if (m_stopAtXPos != 0) {
					//Move first obstacle after the loop and holde the rest by moving the backgroundspeed
					if (WitchController.Instance.isInSlowLooping()) {
						// During slow looping, objects whose name contains Fingerhut move at the
						// halved speed while the others keep full speed.
						if (obstacle.name.Contains("Fingerhut")) {
							obstacle.MoveObstacle(halvedBackgoundSpeed, m_moveY);
						}else{
							obstacle.MoveObstacle(currentBackgoundSpeed, m_moveY);
						}
						
					} else {
						obstacle.MoveObstacle(currentBackgoundSpeed, m_moveY);
					}
				} else {
					//move by the halved background speed while the slowpart is activated
					if (WitchController.Instance.isInSlowLooping()) {
						if (obstacle.name.Contains("Fingerhut")) {
							obstacle.MoveObstacle(halvedBackgoundSpeed, m_moveY);
						}else{
							obstacle.MoveObstacle(currentBackgoundSpeed, m_moveY);
						}
						
					} else {
						obstacle.MoveObstacle(currentBackgoundSpeed, m_moveY);
					}
					// Only when no stop position is set are obstacles past x -35 removed.
					if (obstacle.transform.position.x < -35f) {
						toRemove.Add(obstacle);
					}
				}
			}
		}
		// Removal happens after the loop because m_obstacles cannot change during its foreach.
		foreach (ObstacleObject obj in toRemove) {
			m_obstacles.Remove(obj);
			UnityEngine.Object.Destroy(obj.gameObject);
		}
	}
	
	/// <summary>
	/// Adds a jitter of up to ±0.23.
	/// </summary>
	private float RandPos(float curPos) {
		return curPos + UnityEngine.Random.Range(-0.23f, 0.23f);
	}
	
	/// <summary>
	/// Maps the height range [360, 3600] linearly onto [-6.45, 6.45]; e.g. 1980 gives 0.5 and so 0,
	/// and 3600 gives 6.45 before it is clamped to the allowed range.
	/// </summary>
	private float ComputeY(float y, bool easyMode) {
		y = Mathf.Clamp(y, m_minY, m_maxY);
		float percantage = (y - m_minY) / (m_maxY - m_minY);
		float toReturn = 6.45f * (2f * percantage - 1f);
		toReturn = Mathf.Clamp(toReturn, GameConstants.PBCharMinPosY, GameConstants.PBCharMaxPosY);
		return (toReturn < 0f && easyMode) ? -toReturn : toReturn;
	}
	
	/// <summary>
	/// disabled is a modeChances index (0 for line to 4 for group); a pick with that index is
	/// rolled again.
	/// </summary>
	private SpawnMode RandomMode(int disabled = -1) {
		var toReturn = SpawnMode.none;
		var mode = 0;
		// The outer loop rolls again on group while the touch-to-fly tutorial is still due.
		do
		{
			do
			{
				// With the starting weights the cumulative bounds are 210, 420, 630, 790 and 1000.
				// rand in 0..1000 picks line below 210, sinus for 210–419, zigzag for 420–629,
				// solo for 630–789 and group otherwise.
				int rand = UnityEngine.Random.Range(0, ModeChance(4) + 1);
				if (rand < ModeChance(0))
				{
					toReturn = SpawnMode.line;
					mode = 0;
				} else if (rand >= ModeChance(0) && rand < ModeChance(1)) {
					toReturn = SpawnMode.sinus;   
					mode = 1;
				} else if (rand >= ModeChance(1) && rand < ModeChance(2)) {
					toReturn = SpawnMode.zigzag;
					mode = 2;
				} else if (rand >= ModeChance(2) && rand < ModeChance(3)) {
					toReturn = SpawnMode.solo;
					mode = 3;
				} else {
					toReturn = SpawnMode.group;
					mode = 4;
				}
			} while(mode == disabled);
		} while(toReturn == SpawnMode.group && PusteblumePrefs.Instance.ShowTutorial(Tutorial.TouchToFly));
		
		// Rebalances the weights while keeping their sum: a solo pick loses 60 and the other four
		// gain 15 each; any other pick loses 35, solo gains 5 and the other three gain 10 each.
		for(var i = 0; i < modeChances.Length;i++)
		{
			if(mode == 3)
			{
				if(i == mode)
				{
					modeChances[i] -= 60;
				}
				else
				{
					modeChances[i] += 15;
				}
			}
			else
			{
				if(i == mode)
				{
					modeChances[i] -= 35;
				}
				else
				{
					if(i == 3) //combat that solo will be choosen more often
					{
						modeChances[i] += 5;
					}
					else
					{
						modeChances[i] += 10;
					}
				}
			}
		}
		return toReturn;
	}
	
	/// <summary>
	/// Cumulative weight of modes 0 through mode, used as the upper bounds in RandomMode.
	/// </summary>
	private int ModeChance(int mode)
	{
		var chance = 0;
		for(int i = 0; i <= mode; i++)
		{
			chance += modeChances[i];
		}
		return chance;
	}
}
