/*
 * Serializable record of a sheep deal: description, sheep count and amount offered.
 */
using UnityEngine;

[System.Serializable]
public class Deal
{
    public string DealDetails;
    public int NumberOfSheeps;
    public int AmountOffered;
}
