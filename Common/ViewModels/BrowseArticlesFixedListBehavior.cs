/*
 * Serves the article picker from a list already in memory. GetList filters that list locally and
 * GetMore never adds anything, so the list is reported as complete from the start.
 */
using SOLRELIO.GalreVik.Mobile.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    public class BrowseArticlesFixedListBehavior : IBrowseArticlesBehavior
    {
        private readonly IList<ArticleListItem> _sourceArticles;

        public bool IsComplete => true;

        public BrowseArticlesFixedListBehavior(IList<ArticleListItem> sourceArticles)
        {
            _sourceArticles = sourceArticles;
        }

        public async Task<IList<ArticleListItem>> GetList(string search)
        {
            // Task.Yield makes the result arrive asynchronously, as the interface's Task-returning
            // shape expects.
            await Task.Yield();
            return Filter(search);
        }

        public async Task<IList<ArticleListItem>> GetMore(int actualListCount)
        {
            await Task.Yield();
            return null;
        }

        private IList<ArticleListItem> Filter(string search)
        {
            // An empty or null search returns the source list itself, not a copy.
            if (String.IsNullOrEmpty(search)) { return _sourceArticles; }

            string[] searchTokens = search.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var query = _sourceArticles.AsQueryable();

            // Each token narrows the query further, so all tokens must match. Example: "vis 6"
            // keeps items whose reference starts with "vis", ignoring case, or whose lower-cased
            // label without spaces contains it, and likewise for "6".
            foreach (var token in searchTokens)
            {
                string formatedToken = token.Trim().ToLower().Replace(" ", String.Empty);
                query = query.Where(c => c.RefArticle.StartsWith(token.Trim(), true, null) || (c.Libelle.ToLower().Replace(" ", String.Empty).Contains(formatedToken)));
            }

            return query.ToList();
        }
    }
}
