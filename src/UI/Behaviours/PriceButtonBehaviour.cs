/*
 * At Start, fills the TextMeshPro label on the same object with the price string
 * UnityIAPController returns for the Inspector-set productId; the label is looked up lazily and
 * cached.
 */
using FS.Behaviours;
using FS.Controllers;
using MatchThree.Controllers;
using TMPro;
using UnityEngine;

namespace MatchThree.UI.Behaviours {
  public class PriceButtonBehaviour : AbstractMonoBehaviour {

    [SerializeField]
    private string productId;

    private TextMeshProUGUI text;
    public TextMeshProUGUI Text {
      get {
        if (text.IsNull())
          text = GetComponent<TextMeshProUGUI>();
        return text;
      }
    }

    void Start() {

      Text.text = UnityIAPController.Instance.GetProductPrice(productId);
    }
	}
}
