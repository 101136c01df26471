// The phone's part: creates the app and runs it from its start page, with the console as the screen.
using System;
using WindowsPhone;

new PhoneHost(new IBook.App(), "/MainPage.xaml").Run(Console.In, Console.Out);
