// What the C# 10 files under GalreVik/…/NetStd and NetStd/ take for granted.
global using System;
global using System.Collections.Generic;
global using SOLRELIO.GalreVik.Mobile.Common.Models;
global using SOLRELIO.Sys;
