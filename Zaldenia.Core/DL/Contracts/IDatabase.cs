using System;
using System.Collections.Generic;
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Core.DL.Contracts
{
    /// <summary>
    ///     Interface generyczny dla baz danych
    /// </summary>
    public interface IDatabase
    {
        
        /// <summary>
        ///     Metoda sluzy do tworzenia tabel wg klas tworzonych przez uzytkownika
        /// </summary>
        /// <param name="assembly"></param>
        void CreateTables(System.Reflection.Assembly assembly);

        /// <summary>
        /// Indicates that we are in transaction mode.
        /// </summary>
        bool IsInTransaction { get; }

        #region Entities logic

        /// <summary>
        ///     Getting items from database
        /// </summary>
        IEnumerable<T> GetItems<T>()
            where T : class, IEntity, new();

        /// <summary>
        ///     Getting items from database with custom where clause
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="query">query</param>
        /// <returns>Return correct enumerator</returns>
        IEnumerable<T> GetItems<T>(string query)
            where T : class, IEntity, new();

        /// <summary>
        ///     Metoda sluzy do pobrania pojedynczego obiektu na podstawie object 'id' i generyka T jako PrimaryKey
        /// </summary>
        T GetItem<T>(object id)
            where T : class, IEntity, new();

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <returns>The items.</returns>
        /// <param name="ids">Identifiers.</param>
        IEnumerable<T> GetItems<T>(IEnumerable<string> ids)
            where T : class, IEntity, new();

        /// <summary>
        ///     Metoda sluzy do zapisywania nowego obiektu lub updatu obiektu
        /// </summary>
        /// <param name="item"></param>
        void SaveItem<T>(T item)
            where T : IEntity;

        /// <summary>
        /// Save items to the dabase
        /// </summary>
        void SaveItems<T>(IEnumerable<T> items)
            where T : IEntity;

        /// <summary>
        /// Saves the item and not checks for previous existance.
        /// </summary>
        void SaveItem<T>(T item, bool forceInsert)
            where T : IEntity;

        /// <summary>
        /// Save items not checking for previous items.
        /// </summary>
        void SaveItems<T>(IEnumerable<T> items, bool insertAllItems)
            where T : IEntity;

        #endregion

        /// <summary>
        /// Check if table exists.
        /// </summary>
        /// <returns><c>true</c>, if exists was tabled, <c>false</c> otherwisw.</returns>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        bool TableExists<T>();

        /// <summary>
        /// Cleans cache due to amount of existing data.
        ///
        /// Warning! This method is experimental and tested only
        /// with SqLiteDatabase class!
        ///
        /// </summary>
        void Vacuum();

        /// <summary>
        /// Prepares class to work with transactions.
        ///
        /// </summary>
        void StartTransaction();

        /// <summary>
        /// Closes transaction.
        ///
        /// </summary>
        void EndTransaction();

        /// <summary>
        /// Metoda sluzy do usuniecia pojedynczego obiektu na podstawie 'id' i generyka T jako PrimaryKey
        /// </summary>
        int DeleteItem<T>(object id) where T : IEntity, new();

        /// <summary>
        ///     Usuwanie wybranego obiektu, obiekt przekazujemy do funkcji
        ///     Obiekt nie moze byc null
        /// </summary>
        /// <param name="input"></param>
        int DeleteItem<T>(T input) where T : IEntity, new();

        /// <summary>
        /// Returns raw count of objects in database.
        /// </summary>
        int CountTable<T>() where T : IEntity, new();

        /// <summary>
        /// Recreates table and drop all items.
        /// </summary>
        void RecreateTable<T>() where T : IEntity, new();

        /// <summary>
        /// Clears table and drop all items.
        /// </summary>
        void ClearTable<T>() where T : IEntity, new();

        /// <summary>
        /// Deletes items from the database
        /// </summary>
        void DeleteItems<T>(IEnumerable<T> Items)
            where T : IEntity, new();
    }
}
