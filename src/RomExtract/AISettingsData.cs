/*
 * Holds an address plus a size of 0x20 columns by 0x0B lines.
 */
namespace Sor2NewEra.RomExtract
{
public class AISettingsData
{
public int address;
public int columns = 0x20;
public int lines = 0x0B;
	}

}
