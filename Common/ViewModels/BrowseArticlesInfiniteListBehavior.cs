/*
 * Serves the article picker page by page through a supplied function, called with the search text,
 * an item offset and the page size. GetList starts a new search at offset 0 and remembers the
 * text. GetMore fetches the next page from the current count until a short page marks the list
 * complete.
 */
using SOLRELIO.GalreVik.Mobile.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    public class BrowseArticlesInfiniteListBehavior : IBrowseArticlesBehavior
    {
        private readonly Func<string, int, int, Task<IList<ArticleListItem>>> _action;
        private readonly int _infiniteListPageSize;

        /// <summary>
        /// Static, so calls are serialized across all instances, not just within one.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private string _search;

        public bool IsComplete { get; private set; } 

        public BrowseArticlesInfiniteListBehavior(Func<string, int, int, Task<IList<ArticleListItem>>> action, int infiniteListPageSize)
        {
            _action = action;
            _infiniteListPageSize = infiniteListPageSize;
        }

        public async Task<IList<ArticleListItem>> GetList(string search)
        {
            await _semaphore.WaitAsync();

            try
            {
                IsComplete = false;
                _search = search;
                return await _action(_search, 0, _infiniteListPageSize);
            }
            finally
            {
                _semaphore.Release();    
            }
        }

        public async Task<IList<ArticleListItem>> GetMore(int actualListCount)
        {
            await _semaphore.WaitAsync();

            try
            {
                if (!IsComplete)
                {
                    var list = await _action(_search, actualListCount, _infiniteListPageSize);
                    // Example with a page size of 20: GetMore(40) returning 7 items sets
                    // IsComplete, and later calls return null until GetList starts over. A short
                    // first page from GetList does not set it.
                    if (list.Count < _infiniteListPageSize)
                    {
                        IsComplete = true;
                    }
                    return list;
                }

                return null;
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
