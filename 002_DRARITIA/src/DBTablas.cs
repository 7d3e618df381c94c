/*
 * Declares ten sqlite-net table classes of one shape, an auto-incremented integer key plus an
 * UltimaActualizacion timestamp, each mapped to a table named after its class.
 */
using System;
using SQLite;

namespace DRARITIA
{
	// Local tables the store sets up that nothing fills yet: a key and the refresh time of their neighbours.
	public class DBAlert { [PrimaryKey, AutoIncrement] public int Id { get; set; } public DateTime UltimaActualizacion { get; set; } }
	/// <summary>
	/// With AutoIncrement, a row inserted with Id 0 gets the next key from SQLite.
	/// </summary>
	public class DBError { [PrimaryKey, AutoIncrement] public int Id { get; set; } public DateTime UltimaActualizacion { get; set; } }
	public class DBRuta { [PrimaryKey, AutoIncrement] public int Id { get; set; } public DateTime UltimaActualizacion { get; set; } }
	public class DBConfiguracion { [PrimaryKey, AutoIncrement] public int Id { get; set; } public DateTime UltimaActualizacion { get; set; } }
	public class DBColor { [PrimaryKey, AutoIncrement] public int Id { get; set; } public DateTime UltimaActualizacion { get; set; } }
	public class DBInventario { [PrimaryKey, AutoIncrement] public int Id { get; set; } public DateTime UltimaActualizacion { get; set; } }
	public class DBBitacora { [PrimaryKey, AutoIncrement] public int Id { get; set; } public DateTime UltimaActualizacion { get; set; } }
	/// <summary>
	/// The three Operativos tables have no market, region or promoter column, so their rows cannot
	/// be tied to a level by their own fields.
	/// </summary>
	public class DBOperativosVendedor { [PrimaryKey, AutoIncrement] public int Id { get; set; } public DateTime UltimaActualizacion { get; set; } }
	public class DBOperativosRegion { [PrimaryKey, AutoIncrement] public int Id { get; set; } public DateTime UltimaActualizacion { get; set; } }
	public class DBOperativosMercado { [PrimaryKey, AutoIncrement] public int Id { get; set; } public DateTime UltimaActualizacion { get; set; } }
}
