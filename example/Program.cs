// The host's part, as the Android head (MainActivity) does it: init the platform, register the Android classes, start the app.
using System;
using System.IO;
using ClinicalGuidelines.Droid.Dependancies;
using ClinicalGuidelines.Interfaces;
using Xamarin.Forms;

namespace ClinicalGuidelines.Example
{
    public static class Program
    {
        public static void Main()
        {
            Run(Console.In);
        }

        public static void Run(TextReader input)
        {
            Forms.Init();
            DependencyService.Register<IFirebaseAuth, FirebaseAuth>();
            DependencyService.Register<IFirestoreDB, FirestoreDB>();
            new App();
            TextScreen.Run(input);
        }
    }
}
