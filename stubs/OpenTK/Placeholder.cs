namespace OpenTK { }
