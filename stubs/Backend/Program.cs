// Stand-in for the servers the app calls: starts them on 127.0.0.1 (default port 5080, or --urls).
CyviTec.Backend.BackendServer.Create(args).Run();
