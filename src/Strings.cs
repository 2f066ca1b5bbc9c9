/*
 * Holds static text tables. chantTexts maps chant clip names to the text shown for them;
 * PlayNewChant picks a key at random and stores it and its text in activeChantClip and
 * activeChant. chantEnds maps some of those clip names to a closing clip, which PlayChantEnd plays
 * only when the active clip has an entry here.
 */
using System.Collections.Generic;

public class Strings {
	/// <summary>
	/// Short lines of text, with "\n" marking where each one breaks onto a new line.
	/// </summary>
	public static List<string> randomThinkTexts = new List<string> {
		"Grr...",
		"What?",
		"I love bacon!",
		"Do I look fat?",
		"Mmm, donuts...",
		"That cop is\nkind of cute!",
		"I hate this\nsort of thing",
		"Who is Dr. Who?",
		"Should've\nskipped the\nonion...",
		"Vegetarians eat\nanimal crackers?",
		"Oou,\nla la la...",
		"Life is life",
		"Boys will\nbe boys",
		"Where am I?",
		"Yes, yes,\nbut why?",
		"Oh, GOD...",
		"Did I leave\nthe stove on?",
		"Rabbit power?",
		"Change is\nstrange...",
		"To be\nor not.",
		"Someday,\nsomeday...",
	};

	public static Dictionary<string, string> chantEnds = new Dictionary<string, string> {
		{"alaska-loop", "alaska-end"},
		{"breakfast", "breakfast-baconnn"},
		{"pastizzi-loop", "pastizzi-end"},
	};

	public static Dictionary<string, string> chantTexts = new Dictionary<string, string> {
		{"6months", "Six More Months!"},
		{"alaska-loop", "Make Alaska\nGreat Again"},
		{"breakfast", "Breakfast means Breakfast"},
		{"base", "All Your Base\nAre Belong To Us!"},
		{"handstoosmall", "Hands too small!\nCan't build a wall!"},
		{"freethenipple", "Free the nipple!"},
		{"flour-loop", "Flour to the people!"},
		{"fish-loop", "How much is the\n fish ? 5 pound 6!"},
		{"friends", "Friends with benefits!"},
		{"grill-loop", "Grill, baby, grill..."},
		{"hamburgers-loop", "Never Forget Hamburgers!"},
		{"hugs", "Hug the police!"},
		{"never1", "Never gonna give you up,\n Never gonna let you down"},
		{"never2", "Never gonna give you up,\n Never gonna let you down"},
		{"pastizzi-loop", "Say it loud! Say it clear!\nPastizzi are welcome here!"},
		{"pussy-loop", "Pussy grabs back!"},
		{"patri-balls", "Grab patriarchy\nby the balls!"},
		{"president-erect", "We! Reject!\nThe president-elect!"},
		{"programmers", "Programmers are\npeople too!"},
		{"wheatismurder-with-bacon1", "Wheat is Murder!"},
		{"workers", "Workers of the World,\nTonight!"},
		{"yeswecant", "Yes We Can't"},
	};

	/// <summary>
	/// Both start empty and are filled when a chant starts.
	/// </summary>
	public static string activeChant = "";
	public static string activeChantClip = "";
}
