/*
 * Application contract with an asynchronous LoadModules task and a settable ClearStack flag.
 */
using Android.OS;
using Android.Runtime;
using Zaldenia.Android.Base.Mvx.Extensions;
using System.Threading.Tasks;

namespace Zaldenia.Android.Base.Mvx.Contracts
{
	public interface IBaseApplication
	{
		Task LoadModules();

		bool ClearStack { get; set; }
	}
}
