#pragma warning disable CS1591
// Usings that the app's files rely on without naming them (the original build supplied them
// project-wide).
global using Services;
global using Utils;
