public delegate void VoidCallback();
