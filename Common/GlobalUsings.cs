// What the library's C# 10 files (file-scoped namespaces) take for granted.
global using System;
global using System.Collections.Generic;
global using SOLRELIO.GalreVik.Mobile.Common.Models;
global using SOLRELIO.Sys;
