/*
 * Only stores two private static text fields, a note to readers and an author credit; the class
 * has no methods, and nothing here reads the fields.
 */
using ItemSystem;

namespace ItemSystem
{
	public class README
	{
		static private string readmeString = "Congratulations! You have figured out how to decompile a c# application. Pretty cool that you can disassemble the eco server almost entirely, huh? You can see all the hacks and workarounds I've used in this mod if you snoop arround for a bit, and honestly I suggest that you do! You can use some ideas here to make your own mod (As I assume that would be why you would try decompiling this one), but please do give credit where credit is due.";
		static private string author = "prinetro - 2021";
	}
}
