/*
 * Contract for a bottom navigation view working with
 * ZaldeniaBottomNavigationPresentationAttribute. It answers whether a view model type is
 * registered and registers one from an MvxViewModelRequest. It also pops a view model from its
 * stack and changes presentation to a given view model type.
 */
using System;
using Zaldenia.Android.Base.Mvx.Attributes;
using Zaldenia.Android.Base.Mvx.Managers;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace Zaldenia.Android.Base.Mvx.Views.Contracts
{
	public interface IZaldeniaBottomNavigationView
	{
		bool DidRegisterViewModelType(Type viewModelType, ZaldeniaBottomNavigationPresentationAttribute attribute);
		void RegisterViewModelType(MvxViewModelRequest request, ZaldeniaBottomNavigationPresentationAttribute attribute);
		void PopItemFromStack(IMvxViewModel model, ZaldeniaBottomNavigationPresentationAttribute attribute);
		void PerformChangePresentation(Type viewModelType);
	}
}
