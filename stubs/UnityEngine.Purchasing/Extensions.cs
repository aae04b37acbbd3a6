// Stand-in for Unity IAP's store extensions: restoring, which finds nothing to restore (no purchase was ever paid at a store).
using System;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IStoreExtension
	{
	}
}

namespace UnityEngine.Purchasing
{
	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IMicrosoftExtensions : IStoreExtension
	{
		void RestoreTransactions();
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface ISamsungAppsExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IMoolahExtension : IStoreExtension
	{
		void RestoreTransactionID(Action<RestoreTransactionIDState> result);
	}

	public enum RestoreTransactionIDState
	{
		NoTransactionRestore,
		RestoreFailed,
		NotKnown
	}

	/// <summary>
	/// One object answers for every store: the restore succeeds and brings back no product.
	/// </summary>
	internal class StoreExtensions : IExtensionProvider, IMicrosoftExtensions, IAppleExtensions, ISamsungAppsExtensions, IMoolahExtension
	{
		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(IStoreExtension)this;
		}

		public void RestoreTransactions()
		{
			Console.WriteLine("[Store] restore: nothing to restore");
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			RestoreTransactions();
			callback?.Invoke(true);
		}

		public void RestoreTransactionID(Action<RestoreTransactionIDState> result)
		{
			RestoreTransactions();
			result?.Invoke(RestoreTransactionIDState.NoTransactionRestore);
		}
	}
}
