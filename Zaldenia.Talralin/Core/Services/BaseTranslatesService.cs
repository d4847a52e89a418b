/*
 * Calls SetTranslations when constructed and again whenever the resolved LoginService raises
 * OnLanguageChange, so its translated texts follow the current language.
 */
using Zaldenia.Core;
using Zaldenia.Core.Services.Contracts;
using Zaldenia.Talralin.Core.DAL;
using Zaldenia.Talralin.Core.Services;
using Zaldenia.Talralin.Core.Services.Contracts;
using MvvmCross;

namespace Zaldenia.Talralin.Core.Services;

public class BaseTranslatesService : ITranslatable
{
	public BaseTranslatesService()
	{
		this.SetTranslations();

		Mvx.IoCProvider.Resolve<LoginService>().OnLanguageChange += (s,e)=>this.SetTranslations();
    }
}
