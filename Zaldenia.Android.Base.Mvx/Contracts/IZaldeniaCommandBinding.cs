/*
 * Target side of a ZaldeniaCommand binding: holds the command and a parameter, supplies the
 * handlers BindCommand attaches, and offers a CommandSet hook.
 */
using System.ComponentModel;
using Zaldenia.Core.Commands;

namespace Zaldenia.Android.Base.Mvx.Contracts
{
	public interface IZaldeniaCommandBinding
	{
		ZaldeniaCommand Command { get; set; }
		object Parameter { get; set; }
		void OnClick(object sender, System.EventArgs e);
		void OnExecuteChanged(object sender, System.EventArgs e);

		void CommandSet();

		void OnPropertyChanged(object sender, PropertyChangedEventArgs e);
	}
}
