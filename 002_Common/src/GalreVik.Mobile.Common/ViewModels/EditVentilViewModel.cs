using System;
using System.ComponentModel.DataAnnotations;
using SOLRELIO.GalreVik.Mobile.Common.Controllers;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.Sys.Validation;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    internal class EditVentilParameters
    {
        public Guid IdArticle { get; set; }
        public IVentilation Ventilation { get; set; }
    }

}
