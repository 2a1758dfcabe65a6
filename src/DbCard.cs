using System.Linq;

using SimpleSQL;

/// <summary>
/// This class can be used to store an individual Card record
/// from the database. 
/// </summary>
public class DbCard
{
	/// <summary>
	/// Shared with the card_types table, which DbCardId reads.
	/// </summary>
	[PrimaryKey] 
    public int card_id { get; set; }
    public string type { get; set; }
    public string json_data { get; set; }
}
