// The phone's part: creates the app and runs it from its start page, with the console as the screen.
// The douban stand-in answers the recommend page: .NET's proxy setting points the app's requests at it.
using System;
using System.Net;
using Douban;
using WindowsPhone;

WebRequest.DefaultWebProxy = new WebProxy(DoubanServer.Start());
new PhoneHost(new IBook.App(), "/MainPage.xaml").Run(Console.In, Console.Out);
