/*
 * Exposes each interface text of the game as a static string property, grouped into nested static
 * classes by category. Every getter passes a fixed term path to LocalizationManager.GetTranslation
 * and returns what it gives back. Nothing is cached, so each read performs a new lookup. The
 * nested class name mirrors the path: slashes become class boundaries or underscores in the class
 * name, and spaces become underscores in the property name, so Title_Extra_Life.Chooser reads
 * "Title/Extra Life/Chooser". No state is shared and no call order is needed.
 */
namespace I2.Loc
{
	/// <summary>
	/// The string literal in each getter is the only link to a term. Renaming a property leaves the
	/// lookup unchanged, while editing a literal changes which term is read, so name and key can
	/// drift apart with no compile-time error.
	/// </summary>
	public static class ScriptLocalization
	{
		/// <summary>
		/// Terms in this outer class have no category prefix, so the key is just the bare name, for
		/// example "Bonus".
		/// </summary>
		public static string Bonus { get { return LocalizationManager.GetTranslation("Bonus"); } }
		public static string Line { get { return LocalizationManager.GetTranslation("Line"); } }
		public static string PhosphateInline { get { return LocalizationManager.GetTranslation("PhosphateInline"); } }
		public static string Powerup { get { return LocalizationManager.GetTranslation("Powerup"); } }
		public static string Unlocked { get { return LocalizationManager.GetTranslation("Unlocked"); } }

		/// <summary>
		/// Holds one description per achievement, matching a property of Achievement_Title by name;
		/// the keys differ only in the Description versus Title segment.
		/// </summary>
		public static class Achievement_Description
		{
			public static string Architect { get { return LocalizationManager.GetTranslation("Achievement/Description/Architect");  } }
			public static string Enlightened { get { return LocalizationManager.GetTranslation("Achievement/Description/Enlightened");  } }
			/// <summary>
			/// The term has a space where the property has an underscore, so Fast_Furious reads
			/// "Achievement/Description/Fast Furious".
			/// </summary>
			public static string Fast_Furious { get { return LocalizationManager.GetTranslation("Achievement/Description/Fast Furious");  } }
			public static string Master { get { return LocalizationManager.GetTranslation("Achievement/Description/Master");  } }
			public static string Persistent { get { return LocalizationManager.GetTranslation("Achievement/Description/Persistent");  } }
			public static string Skyscraper_Enthusiast { get { return LocalizationManager.GetTranslation("Achievement/Description/Skyscraper Enthusiast");  } }
			public static string Survivor { get { return LocalizationManager.GetTranslation("Achievement/Description/Survivor");  } }
			public static string Time_Wizard { get { return LocalizationManager.GetTranslation("Achievement/Description/Time Wizard");  } }
			public static string Top_Scorer { get { return LocalizationManager.GetTranslation("Achievement/Description/Top Scorer");  } }
			public static string Warming_Up { get { return LocalizationManager.GetTranslation("Achievement/Description/Warming Up");  } }
		}

		public static class Achievement_Title
		{
			public static string Architect { get { return LocalizationManager.GetTranslation("Achievement/Title/Architect");  } }
			public static string Enlightened { get { return LocalizationManager.GetTranslation("Achievement/Title/Enlightened");  } }
			public static string Fast_Furious { get { return LocalizationManager.GetTranslation("Achievement/Title/Fast Furious");  } }
			/// <summary>
			/// Goal has a title term but no Achievement_Description.Goal property to pair it with.
			/// </summary>
			public static string Goal { get { return LocalizationManager.GetTranslation("Achievement/Title/Goal");  } }
			public static string Master { get { return LocalizationManager.GetTranslation("Achievement/Title/Master");  } }
			public static string Persistent { get { return LocalizationManager.GetTranslation("Achievement/Title/Persistent");  } }
			public static string Skyscraper_Enthusiast { get { return LocalizationManager.GetTranslation("Achievement/Title/Skyscraper Enthusiast");  } }
			public static string Survivor { get { return LocalizationManager.GetTranslation("Achievement/Title/Survivor");  } }
			public static string Time_Wizard { get { return LocalizationManager.GetTranslation("Achievement/Title/Time Wizard");  } }
			public static string Top_Scorer { get { return LocalizationManager.GetTranslation("Achievement/Title/Top Scorer");  } }
			public static string Warming_Up { get { return LocalizationManager.GetTranslation("Achievement/Title/Warming Up");  } }
		}

		public static class Action
		{
			/// <summary>
			/// Action has a single term, and its key keeps the space: "Action/No Thanks".
			/// </summary>
			public static string No_Thanks { get { return LocalizationManager.GetTranslation("Action/No Thanks");  } }
		}

		public static class Button
		{
			public static string Powerup_Capacity { get { return LocalizationManager.GetTranslation("Button/Powerup Capacity");  } }
			/// <summary>
			/// Unlike the other keys, this one keeps an underscore inside the term,
			/// "Button/Rate_Game", so property name and term segment match character for character.
			/// </summary>
			public static string Rate_Game { get { return LocalizationManager.GetTranslation("Button/Rate_Game");  } }
			public static string Remove_Ads { get { return LocalizationManager.GetTranslation("Button/Remove Ads");  } }
			public static string Share { get { return LocalizationManager.GetTranslation("Button/Share");  } }
		}

		/// <summary>
		/// The font term is read the same way as any text, and the getter returns whatever string
		/// the localization data holds for it.
		/// </summary>
		public static class Font
		{
			public static string PhosphateSolid { get { return LocalizationManager.GetTranslation("Font/PhosphateSolid"); } }
		}

		/// <summary>
		/// GDPR_Consent and GDPR_Consent_Button both read under the "GDPR Consent" path. The second
		/// adds a "Button" segment, giving keys such as "GDPR Consent/Button/Accept".
		/// </summary>
		public static class GDPR_Consent
		{
			public static string Message { get { return LocalizationManager.GetTranslation("GDPR Consent/Message");  } }
			public static string Title { get { return LocalizationManager.GetTranslation("GDPR Consent/Title");  } }
		}

		public static class GDPR_Consent_Button
		{
			public static string Accept { get { return LocalizationManager.GetTranslation("GDPR Consent/Button/Accept");  } }
			public static string Deny { get { return LocalizationManager.GetTranslation("GDPR Consent/Button/Deny");  } }
		}

		/// <summary>
		/// Intro_Generic and Intro_Next_Rank each expose two numbered messages, and the number is
		/// part of the term, as in "Intro/Next Rank/Message 2".
		/// </summary>
		public static class Intro_Generic
		{
			public static string Message_1 { get { return LocalizationManager.GetTranslation("Intro/Generic/Message 1");  } }
			public static string Message_2 { get { return LocalizationManager.GetTranslation("Intro/Generic/Message 2");  } }
		}

		public static class Intro_Next_Rank
		{
			public static string Message_1 { get { return LocalizationManager.GetTranslation("Intro/Next Rank/Message 1");  } }
			public static string Message_2 { get { return LocalizationManager.GetTranslation("Intro/Next Rank/Message 2");  } }
		}

		/// <summary>
		/// The largest group, all under the "Message" category. Some entries differ only in a
		/// trailing number, and each numbered variant is a separate term.
		/// </summary>
		public static class Message
		{
			public static string Almost_Milestone { get { return LocalizationManager.GetTranslation("Message/Almost Milestone");  } }
			public static string Amazing { get { return LocalizationManager.GetTranslation("Message/Amazing");  } }
			public static string Careful { get { return LocalizationManager.GetTranslation("Message/Careful");  } }
			/// <summary>
			/// Earn_N_Points, Points_Left and Score_Remaining take no arguments like every getter
			/// here, so no value is inserted into the returned text by this class.
			/// </summary>
			public static string Earn_N_Points { get { return LocalizationManager.GetTranslation("Message/Earn N Points");  } }
			public static string Fit_Here { get { return LocalizationManager.GetTranslation("Message/Fit Here");  } }
			public static string Go { get { return LocalizationManager.GetTranslation("Message/Go");  } }
			public static string Good_Landing { get { return LocalizationManager.GetTranslation("Message/Good Landing");  } }
			public static string Hit_Here { get { return LocalizationManager.GetTranslation("Message/Hit Here");  } }
			public static string In_a_single_game { get { return LocalizationManager.GetTranslation("Message/In a single game");  } }
			public static string Is_Safer_Here { get { return LocalizationManager.GetTranslation("Message/Is Safer Here");  } }
			public static string Keep_Going { get { return LocalizationManager.GetTranslation("Message/Keep Going");  } }
			public static string Loading { get { return LocalizationManager.GetTranslation("Message/Loading");  } }
			public static string Nice_Shot { get { return LocalizationManager.GetTranslation("Message/Nice Shot");  } }
			public static string One_More { get { return LocalizationManager.GetTranslation("Message/One More");  } }
			/// <summary>
			/// Perfect_Line_1 to Perfect_Line_4 are four independent terms. Picking one by number
			/// means choosing the matching property, since this class has no indexed lookup.
			/// </summary>
			public static string Perfect_Line_1 { get { return LocalizationManager.GetTranslation("Message/Perfect Line 1");  } }
			public static string Perfect_Line_2 { get { return LocalizationManager.GetTranslation("Message/Perfect Line 2");  } }
			public static string Perfect_Line_3 { get { return LocalizationManager.GetTranslation("Message/Perfect Line 3");  } }
			public static string Perfect_Line_4 { get { return LocalizationManager.GetTranslation("Message/Perfect Line 4");  } }
			public static string Points_Left { get { return LocalizationManager.GetTranslation("Message/Points Left");  } }
			public static string Score_Remaining { get { return LocalizationManager.GetTranslation("Message/Score Remaining");  } }
			public static string Share { get { return LocalizationManager.GetTranslation("Message/Share");  } }
			public static string You_Did_It { get { return LocalizationManager.GetTranslation("Message/You Did It");  } }
		}

		/// <summary>
		/// Three category levels collapse into one class name, so Powerup_Rewind_Refill.Cancel
		/// reads "Powerup/Rewind/Refill/Cancel".
		/// </summary>
		public static class Powerup_Rewind_Refill
		{
			public static string Cancel { get { return LocalizationManager.GetTranslation("Powerup/Rewind/Refill/Cancel");  } }
			public static string Title { get { return LocalizationManager.GetTranslation("Powerup/Rewind/Refill/Title");  } }
		}

		/// <summary>
		/// Properties are listed alphabetically, not in rank order, and nothing here says which
		/// rank follows which.
		/// </summary>
		public static class Rank
		{
			public static string Apprentice { get { return LocalizationManager.GetTranslation("Rank/Apprentice");  } }
			public static string Beginner { get { return LocalizationManager.GetTranslation("Rank/Beginner");  } }
			public static string Divine { get { return LocalizationManager.GetTranslation("Rank/Divine");  } }
			public static string Experient { get { return LocalizationManager.GetTranslation("Rank/Experient");  } }
			public static string Expert { get { return LocalizationManager.GetTranslation("Rank/Expert");  } }
			public static string God { get { return LocalizationManager.GetTranslation("Rank/God");  } }
			public static string Hero { get { return LocalizationManager.GetTranslation("Rank/Hero");  } }
			public static string Idol { get { return LocalizationManager.GetTranslation("Rank/Idol");  } }
			public static string Legend { get { return LocalizationManager.GetTranslation("Rank/Legend");  } }
			public static string Professional { get { return LocalizationManager.GetTranslation("Rank/Professional");  } }
			public static string Veteran { get { return LocalizationManager.GetTranslation("Rank/Veteran");  } }
		}

		/// <summary>
		/// Stats.Highscore and Title.Highscore share a property name but read different terms,
		/// "Stats/Highscore" and "Title/Highscore", so the enclosing class decides which text is
		/// returned.
		/// </summary>
		public static class Stats
		{
			public static string Highscore { get { return LocalizationManager.GetTranslation("Stats/Highscore");  } }
			public static string Score { get { return LocalizationManager.GetTranslation("Stats/Score");  } }
		}

		/// <summary>
		/// These terms sit under the "Tip" category. Title.Tip is separate and reads the single
		/// term "Title/Tip".
		/// </summary>
		public static class Tip
		{
			public static string Extra_Life { get { return LocalizationManager.GetTranslation("Tip/Extra Life");  } }
			public static string Life_Lost { get { return LocalizationManager.GetTranslation("Tip/Life Lost");  } }
			public static string Main_Goal { get { return LocalizationManager.GetTranslation("Tip/Main Goal");  } }
			public static string Main_Menu { get { return LocalizationManager.GetTranslation("Tip/Main Menu");  } }
			public static string Perfect_Line { get { return LocalizationManager.GetTranslation("Tip/Perfect Line");  } }
			public static string Release { get { return LocalizationManager.GetTranslation("Tip/Release");  } }
			public static string Theme_Unlocked { get { return LocalizationManager.GetTranslation("Tip/Theme Unlocked");  } }
		}

		/// <summary>
		/// Title.Extra_Life_Tip reads "Title/Extra Life Tip", with a space before Tip.
		/// Title_Extra_Life instead adds an "Extra Life" path segment, as in "Title/Extra
		/// Life/Received".
		/// </summary>
		public static class Title
		{
			public static string Achievement_Unlocked { get { return LocalizationManager.GetTranslation("Title/Achievement Unlocked");  } }
			public static string Extra_Life_Tip { get { return LocalizationManager.GetTranslation("Title/Extra Life Tip");  } }
			public static string Game_Over { get { return LocalizationManager.GetTranslation("Title/Game Over");  } }
			public static string Highscore { get { return LocalizationManager.GetTranslation("Title/Highscore");  } }
			public static string New_Highscore { get { return LocalizationManager.GetTranslation("Title/New Highscore");  } }
			public static string New_Rank { get { return LocalizationManager.GetTranslation("Title/New Rank");  } }
			public static string Pause { get { return LocalizationManager.GetTranslation("Title/Pause");  } }
			public static string Tip { get { return LocalizationManager.GetTranslation("Title/Tip");  } }
			public static string Top_of_the_Week { get { return LocalizationManager.GetTranslation("Title/Top of the Week");  } }
		}

		public static class Title_Extra_Life
		{
			public static string Chooser { get { return LocalizationManager.GetTranslation("Title/Extra Life/Chooser");  } }
			public static string Received { get { return LocalizationManager.GetTranslation("Title/Extra Life/Received");  } }
		}

		/// <summary>
		/// Tutorial, Tutorial_1 and Tutorial_Complete all read under "Tutorial". The 1 in
		/// Tutorial_1 is a path segment, so its keys are "Tutorial/1/Message 1" and
		/// "Tutorial/1/Message 2".
		/// </summary>
		public static class Tutorial
		{
			public static string Ambient_Selector { get { return LocalizationManager.GetTranslation("Tutorial/Ambient Selector");  } }
			public static string Failure_Hint { get { return LocalizationManager.GetTranslation("Tutorial/Failure Hint");  } }
			public static string Next_Block_Indicator { get { return LocalizationManager.GetTranslation("Tutorial/Next Block Indicator");  } }
			public static string Overtime { get { return LocalizationManager.GetTranslation("Tutorial/Overtime");  } }
			public static string Rewind { get { return LocalizationManager.GetTranslation("Tutorial/Rewind");  } }
		}

		public static class Tutorial_1
		{
			public static string Message_1 { get { return LocalizationManager.GetTranslation("Tutorial/1/Message 1");  } }
			public static string Message_2 { get { return LocalizationManager.GetTranslation("Tutorial/1/Message 2");  } }
		}

		/// <summary>
		/// Four terms under "Tutorial/Complete/", each read by its own lookup.
		/// </summary>
		public static class Tutorial_Complete
		{
			public static string Description { get { return LocalizationManager.GetTranslation("Tutorial/Complete/Description");  } }
			public static string Message { get { return LocalizationManager.GetTranslation("Tutorial/Complete/Message");  } }
			public static string Next_Goal { get { return LocalizationManager.GetTranslation("Tutorial/Complete/Next Goal");  } }
			public static string Title { get { return LocalizationManager.GetTranslation("Tutorial/Complete/Title");  } }
		}

	}
}
