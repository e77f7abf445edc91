namespace Android.App { }
