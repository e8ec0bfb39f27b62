/*
 * Chooses output layout for SimpleJSON text: compact or indented.
 */
namespace SimpleJSON
{
    public enum JSONTextMode {
		Compact,
		Indent
	}
}
