using UnityEngine;

/// <summary>
/// One offer button of the selling conversation; Text shows the deal's details.
/// </summary>
public class OfferSnippet : MonoBehaviour
{
    public UnityEngine.UI.Text Text;
}
