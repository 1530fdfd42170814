// Stand-in for the GalreVik web API (the maker's server): entry point.
// dotnet run --project stubs/GalreVikApi -- --urls http://127.0.0.1:5080 [--AppVersionMin 9.0] [--SeedFile path]
GalreVikApi.GalreVikServer.Build(args).Run();
