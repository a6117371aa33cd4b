/*
 * Produces the Cell models for a CompoundGrid and keeps a running count per type. A request
 * returns null at a configured empty location and a plain 'default' cell at a spot the grid
 * reports unreachable. Otherwise the cell gets a random type, which during the initial fill is
 * rotated until it forms no match. If the spot already holds a non-default model, that model's
 * type is uncounted and its pending special type is carried over; failing that, a delivery-quest
 * item may appear once per refresh. Each OnGridRefresh ends the initial fill and re-arms the
 * delivery spawn.
 */
using UnityEngine;
using System.Collections.Generic;
using MatchThree.Grid.Models;
using MatchThree.Controllers;

namespace MatchThree.Models.Factories{

        public class CellModelsFactory : GridObjectsFactory<Cell>{

            /// <summary>
            /// Keys are cellTypes plus 'colored', 'default', 'star' and 'circle'; a type outside
            /// these makes the indexer lookups in RegisterType, UnRegisterType or the delivery
            /// check throw.
            /// </summary>
            private Dictionary<string, int> typesCreated = new Dictionary<string, int>();

            private string[] cellTypes;
            private List<Position> emptyLocations;
            private CompoundGrid grid;

            private bool hasSpawnedDelivery;
            private bool initialSpawn = true;

            public CellModelsFactory(string[] cellTypes, List<Position> emptyLocations, CompoundGrid grid){
                this.cellTypes = cellTypes;
                this.emptyLocations = emptyLocations;
                this.grid = grid;
                initialSpawn = true;

                grid.OnGridRefresh += OnBoardRefresh;

                // Dictionary.Add throws on a repeated key, so cellTypes must not repeat and must
                // not contain any of the four names added below.
                foreach(string cellType in cellTypes)
                    this.typesCreated.Add(cellType, 0);

                this.typesCreated.Add("colored", 0);
                this.typesCreated.Add("default", 0);
                this.typesCreated.Add("star", 0);
                this.typesCreated.Add("circle", 0);
            }

            private void RegisterType(string type){
                typesCreated[type]++;
            }

            private void UnRegisterType(string type){
                typesCreated[type]--;
            }

            private string GetLeastCreatedType(){
                string leastCreatedType = string.Empty;
                int leastCreatedTypeAmount = int.MaxValue;

                foreach(string type in cellTypes){
                    if(leastCreatedTypeAmount > typesCreated[type]){
                        leastCreatedTypeAmount = typesCreated[type];
                        leastCreatedType = type;
                    }
                }

                return leastCreatedType;
            }

			public override Cell CreateGridObject(int column, int row){
				foreach(Position pos in this.emptyLocations){
					if(pos.X == column && pos.Y == row){
						return null;
					}
				}
	
				Cell cell = new Cell("default", column, row, 1, 10);

                // Unreachable spots keep the placeholder 'default' type and are not counted.
                bool isReachable = this.grid.IsCellReachable(cell);

                if(!isReachable)
                    return cell;
				
                float randomRange = UnityEngine.Random.Range(0, 1f);

                int index = UnityEngine.Random.Range(0, cellTypes.Length);
                cell.Type = cellTypes[index];

				if(this.initialSpawn){
					// While initialSpawn is set, the index steps forward cyclically until
					// HasMatches reports no match; with types A, B, C and a start at C, the order
					// tried is C, A, B.
					while(this.grid.HasMatches(cell, 1)){
                        if(index == cellTypes.Length-1)
                            index = 0;
                        else
						    index++;
						cell.Type = cellTypes[index];
					}
				}

                Cell underlyingCell = this.grid.CellModelsGrid.Grid2D[column, row];

                // Replacing a non-default model removes its type from the count before the new
                // type is added at the end.
                if(underlyingCell != null && !underlyingCell.IsDefault){
                    UnRegisterType(underlyingCell.Type);
                    // A pending next special type passes to the new cell; bombs take type
                    // 'colored', and other specials keep the old model's type.
                    if(!underlyingCell.CellNextSpecialType.Equals(Cell.SpecialType.NONE)){
                        cell.CellSpecialType = underlyingCell.CellNextSpecialType;
                        if(cell.CellSpecialType.Equals(Cell.SpecialType.TYPE_BOMB))
                            cell.Type = "colored";
                        else
                            cell.Type = underlyingCell.Type;
                    }
                    else if(!hasSpawnedDelivery){
                        // A delivery needs no living special cell here, and this row must be the
                        // column's highest non-null model.
                        if(this.grid.SpecialCellModelsGrid.Grid2D[column, row]==null || !this.grid.SpecialCellModelsGrid.Grid2D[column, row].IsAlive)
                            if(this.grid.CellModelsGrid.GetMaxNonNullInColumn(column) == row){
                                List<Quest> quests = QuestsController.Instance.Quests;
                                foreach(Quest quest in quests){
                                    if(quest is DeliveryQuest){
                                        int randomSeed = UnityEngine.Random.Range(0, 100);
                                        System.Random rnd = new System.Random(randomSeed);
                                        DeliveryQuest deliveryQuest = quest as DeliveryQuest;
                                        if(deliveryQuest.IsComplete())
                                            continue;
                                        int countOfTypeNotDelivered = 0;
                                        // The base chance is 50 out of 100, divided by count+1
                                        // with integer math once the count is positive: with 3 of
                                        // this type counted, 50/4 gives 12, so draws 0 to 11
                                        // succeed.
                                        int chance = 50;
                                        int randomNumber = rnd.Next(100);
                                        countOfTypeNotDelivered = typesCreated[deliveryQuest.Type];
                                        if(countOfTypeNotDelivered > 0){
                                            chance /= countOfTypeNotDelivered+1;
                                        }
                                        // The count must also be below both the quest's ItemsLeft
                                        // and 4; the first quest that passes marks the cell as a
                                        // delivery and stops the loop.
                                        if(randomNumber < chance && countOfTypeNotDelivered < deliveryQuest.ItemsLeft && countOfTypeNotDelivered < 4){
                                            cell.Type = deliveryQuest.Type;
                                            cell.IsDelivery = true;
                                            this.hasSpawnedDelivery = true;
                                            break;
                                        }
                                    }
                                }
                            }
                    }
                }

                RegisterType(cell.Type);
                return cell;
			}

            private void OnBoardRefresh(){
                this.hasSpawnedDelivery = false;
                this.initialSpawn = false;
            }

            /// <summary>
            /// Models are not pooled; destroying one only marks a non-null model as dirty.
            /// </summary>
            public override void DestroyGridObject(Cell obj){
                if(obj != null)
                    obj.IsDirty = true;
            }
        }
}
