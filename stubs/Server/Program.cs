// Stand-in of the app's REST service (and host of the library's collector): starts the service of ServerHost.
ServerHost.Create(args).Run();
