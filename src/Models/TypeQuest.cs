/*
 * A quest that asks for a quantity of items of one named type, with serializable data listing the
 * allowed type names and the count.
 */
using UnityEngine;

namespace MatchThree.Models
{
  public class TypeQuest : QuantityQuest
  {
    private string type;

    public TypeQuest (string type, int howMany, Difficulty difficulty, int reward) : base (howMany, difficulty, reward)
    {
      this.type = type;
    }

    public string Type { get { return type; } }
  }
  
  [System.Serializable]
  public class TypeQuestData : QuestData
  {
    /// <summary>
    /// These private fields carry SerializeField so Unity stores them, while code reads and writes
    /// them through the properties.
    /// </summary>
    [SerializeField]
    private string[] types;

    [SerializeField]
    private int howMany;
    public TypeQuestData ()
    {
    }

    public int HowMany
    {
      get { return howMany; }
      set { howMany = value; }
    }

    public string[] Types
    {
      // Returns the array itself, so a caller who edits it changes the stored data.
      get { return types; }
      set { types = value; }
    }

  }
}
