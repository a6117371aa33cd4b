/*
 * Generates a random endless level and caches it until ResetLevelData. A random board size is
 * drawn. Special types are placed across the bottom-left quarter and each placement is mirrored
 * into the corners its type enables. Every cell below a Blocked cell in the same column becomes
 * Frozen. Score thresholds grow with the count of Blocked and Frozen cells. The object survives
 * scene loads, so the cached level persists.
 */
using System;
using System.Collections.Generic;
using FS.Controllers;
using MatchThree.Grid.Models;
using MatchThree.Models;
using UnityEngine;

namespace MatchThree.Controllers
{
	public class EndlessLevelDataController : AbstractController<EndlessLevelDataController>
	{
		[SerializeField] private int endlessLevelTime;
		[SerializeField] private Vector2Int columnRange;
		[SerializeField] private Vector2Int rowRange;
		/// <summary>
		/// Order matters: the first type whose roll succeeds takes the quarter cell.
		/// </summary>
		[SerializeField] private TypeSpawnInfo[] typesInfo;
		[SerializeField] [Range(0, 1.0f)] private float fillRate;

		private LevelData levelData = null;
		private Position levelSize;

		[Serializable]
		struct TypeSpawnInfo
		{
		   public string typeName;
		   [Range(0, 1.0f)] public float spawnChance;
		   [Range(0, 1.0f)] public float subsequentSpawnChance;
		   public int maxAmount;
		   public bool spawnOnTopLeft;
		   public bool spawnOnTopRight;
		   public bool spawnOnBottomLeft;
		   public bool spawnOnBottomRight;
		}

		public LevelData LevelData
		{
			get
			{
				if (levelData == null)
				{
					levelData = CreateEndlessLevelData();					
				}

				return levelData;
			}
		}

		public void ResetLevelData()
		{
			levelData = null;
		}

		public LevelData CreateEndlessLevelData()
		{
			// The integer Random.Range excludes its maximum, so a columnRange of (6,9) yields 6 to
			// 8 columns.
			var columns = UnityEngine.Random.Range(columnRange.x, columnRange.y);
			var rows = UnityEngine.Random.Range(rowRange.x, rowRange.y);
			this.levelSize = new Position(columns, rows);

			Dictionary<string, List<Position>> positionsTakenByType = new Dictionary<string, List<Position>>();

			int currentlyBlockedCells = 0;
			// With 7 columns, halfColumn is 3: columns 0–2 are rolled and mirrored onto 6–4, and
			// the middle column 3 never receives a placed type.
			int halfColumn = Mathf.FloorToInt(columns / 2);
			int halfRow = Mathf.FloorToInt(rows / 2);

			int totalScore = 2000;
			for (int col = 0; col < halfColumn; col++)
			{
				for (int row = 0; row < halfRow; row++)
				{
					// The budget is quarter cells times fillRate, and it counts one per chosen
					// quarter cell whatever the number of mirrored copies. Once it is reached, the
					// remaining iterations are skipped.
					if (currentlyBlockedCells >= halfColumn * halfRow * fillRate)
					{
						continue;
					}

					foreach (TypeSpawnInfo typeInfo in typesInfo)
					{
						if (ShouldSpawnSpecialType(col, row, typeInfo, positionsTakenByType))
						{
							currentlyBlockedCells++;

							if (!positionsTakenByType.ContainsKey(typeInfo.typeName))
							{
								var currentList = new List<Position>();
								positionsTakenByType.Add(typeInfo.typeName, currentList);
							}
							// Bottom-left keeps the original position; the other flags add mirror
							// images across the vertical and horizontal axes.
							if (typeInfo.spawnOnBottomLeft)
							{
								positionsTakenByType[typeInfo.typeName].Add(new Position(col, row));
							}
							if (typeInfo.spawnOnTopLeft)
							{
								positionsTakenByType[typeInfo.typeName].Add(new Position(col, rows - 1 - row));
							}
							if (typeInfo.spawnOnTopRight)
							{
								positionsTakenByType[typeInfo.typeName].Add(new Position(columns - 1 - col, rows - 1 - row));
							}
							if (typeInfo.spawnOnBottomRight)
							{
								positionsTakenByType[typeInfo.typeName].Add(new Position(columns - 1 - col, row));
							}
							// At most one type is placed per quarter cell.
							break;
						}
					}
				}
			}

			for (int col = 0; col < levelSize.X; col++)
			{
				for (int row = 0; row < levelSize.Y; row++)
				{
					// This pass sees the completed placements, including mirrored Blocked cells.
					if (IsCellBlocked(col, row, positionsTakenByType))
					{
						string blockedTypeName = "Frozen";
						currentlyBlockedCells ++;
						if (!positionsTakenByType.ContainsKey(blockedTypeName))
						{
							var currentList = new List<Position>();
							positionsTakenByType.Add(blockedTypeName, currentList);
						}
						var blockedPosition = new Position(col, row);

						if (!positionsTakenByType[blockedTypeName].Contains(blockedPosition))
						{
							positionsTakenByType[blockedTypeName].Add(blockedPosition);
						}
					}
				}
			}

			// Example: 4 Blocked and 6 Frozen positions give 2000 + 1000 = 3000, so the thresholds
			// become 1000, 2000 and 3000, computed with integer division.
			foreach (KeyValuePair<string, List<Position>> entry in positionsTakenByType)
			{
				if (entry.Key.Equals("Blocked") || entry.Key.Equals("Frozen"))
				{
					foreach (var pos in entry.Value)
					{
						totalScore += 100;
					}
				}
			}

			return new LevelData(levelSize, positionsTakenByType, "seconds", endlessLevelTime, string.Empty, totalScore / 3, totalScore * 2 / 3, totalScore);
		}

		private bool IsCellBlocked(int col, int row, Dictionary<string, List<Position>> positionsTakenByType)
		{
			if (positionsTakenByType.ContainsKey("Blocked"))
			{
				List<Position> positionList = positionsTakenByType["Blocked"];
				foreach(Position pos in positionList)
				{
					// True when any Blocked cell sits higher in the same column, meaning this row
					// lies beneath it.
					if (pos.X == col && pos.Y > row)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// The roll uses subsequentSpawnChance when the candidate or any of its mirrors touches an
		/// existing cell of this type, and spawnChance otherwise. maxAmount is compared with the
		/// stored position count, which includes mirrored copies, and the check runs before the new
		/// copies are added.
		/// </summary>
		private bool ShouldSpawnSpecialType(int column, int row, TypeSpawnInfo typeInfo, Dictionary<string, List<Position>> positionsTakenByType)
		{
			bool hasAdjacent = HasAdjacentOfType(column, row, typeInfo.typeName, positionsTakenByType);
			bool containsKey = positionsTakenByType.ContainsKey(typeInfo.typeName);

			float random = UnityEngine.Random.Range(0, 1.0f);
			float threshold = hasAdjacent ? typeInfo.subsequentSpawnChance : typeInfo.spawnChance;
			if (random < threshold)
			{
				if (containsKey && positionsTakenByType[typeInfo.typeName].Count >= typeInfo.maxAmount)
				{
					return false;
				}

				return true;
			}

			return false;
		}

		private bool HasAdjacentOfType(int column, int row, string typeName, Dictionary<string, List<Position>> positionsTakenByType)
		{
			int columns = levelSize.X;
			int rows = levelSize.Y;

			// The four mirror images of the candidate, matching the corners the placement step can
			// write to.
			List<Position> mirroredPositions = new List<Position>
			{
				new Position(column, row),
				new Position(column, rows - 1 - row),
				new Position(columns - 1 - column, rows - 1 - row),
				new Position(columns - 1 - column, row)
			};

			if (positionsTakenByType.ContainsKey(typeName))
			{
				List<Position> positions = positionsTakenByType[typeName];
				foreach (Position pos in positions)
				{
					foreach (Position mirrored in mirroredPositions)
					{
						if (
							pos.X == mirrored.X - 1 && pos.Y == mirrored.Y ||
							pos.X == mirrored.X + 1 && pos.Y == mirrored.Y ||
							pos.X == mirrored.X && pos.Y == mirrored.Y - 1 ||
							pos.X == mirrored.X && pos.Y == mirrored.Y + 1
						)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		protected override void Awake()
		{
			base.Awake();
			// Keeps this controller, and with it the cached levelData, across scene loads.
			DontDestroyOnLoad(this);
		}
	}
}
