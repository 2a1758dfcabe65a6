/*
 * Holds one card_id value read from a card id query.
 */
using System;

[System.Serializable]
public class DbCardId
{
    public int card_id { get; set; }    
}
