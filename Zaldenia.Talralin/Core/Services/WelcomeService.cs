/*
 * Counts the translations in the user's language whose key contains "WelcomeMessage_" and
 * translates one randomly numbered key.
 */
using System;
using System.Linq;
using Zaldenia.Core;
using MvvmCross;
using Zaldenia.Core.Services;
using Zaldenia.Talralin.Core.DAL;
using Zaldenia.Core.Attributes;

namespace Zaldenia.Talralin.Core.Services;

[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "StringLiteralTypo")]
public class WelcomeService : BaseService
{
	private readonly Random Random = new();

	public string GetWelcomeMessage()
	{
		var languageCode = LoginData.LanguageCode;
		var welcomeCount = TranslationService.GetTranslations().Where(i => i.Key.Contains("WelcomeMessage_") && i.LanguageCode == languageCode).Count();

		// The upper bound is exclusive: with 3 such keys the suffix is 0, 1 or 2.
		var key = $"WelcomeMessage_{Random.Next(0, welcomeCount)}";

		return key.Translate();
	}
}
