namespace MapSim.Programs
{
	using System;
	using System.IO;
	using System.Text;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using Microsoft.CSharp;
	
	using MapSim.Simulations;
	using MapSim.Computations;
	using MapSim.Syntacsis;
	using MapSim.Syntacsis.Utils;
	using MapSim.Simulations.Utils;

	using MapSim.Computations.Exceptions;
	
	/// <summary>
	/// Defines the program that compiles an input model and shows out the result in different forms.
	/// </summary>
	public class CompilerProgram
	{
		#region Entrance Point
		
		/// <summary>
		/// Defines the entrance point within the program.
		/// </summary>
		public static void Main(string[] args)
		{
			// The defaults apply when an option is omitted: CSV output, fourth-order Runge-Kutta,
			// and simple randomness.
			Parameters pars = new Parameters();

			// A null output selects stdout; a null input is rejected after parsing.
			string input = null, output = null;
			
			// read options
			
			if (args.Length > 0)
			{
				for (int i = 0; i < args.Length; i++)
				{
					// An option is recognised by its prefix and then matched exactly, so a value
					// such as "/out:foo" maps to None and stops the program. Options may appear
					// anywhere and in any order, and a repeated option takes its last value.
					if (args[i].StartsWith("/out:"))
					{
						pars.OutputType = ReadOutputType(args[i]);
						
						if (pars.OutputType == OutputType.None)
						{
							System.Console.WriteLine("Unrecognized option: " + args[i]);
							System.Environment.Exit(1);
						}
					}
					else if (args[i].StartsWith("/method:"))
					{
						pars.MethodType = ReadMethodType(args[i]);
						
						if (pars.MethodType == MethodType.None)
						{
							System.Console.WriteLine("Unrecognized option: " + args[i]);
							System.Environment.Exit(1);
						}
					}
					else if (args[i].StartsWith("/rand:"))
					{
						pars.RandomnessType = ReadRandomnessType(args[i]);

						if (pars.RandomnessType == RandomnessType.None)
						{
							System.Console.WriteLine("Unrecognized option: " + args[i]);
							System.Environment.Exit(1);
						}
					}
					else if (input == null)
					{
						// Any argument without an option prefix is positional. The first becomes
						// the input and the second the output, and "-" as input means stdin.
						input = args[i];
					}
					else if (output == null)
					{
						output = args[i];
					}
					else
					{
						// A third positional argument is rejected, not ignored.
						System.Console.WriteLine("Too much input arguments.");
						System.Environment.Exit(1);
					}
				}
				
				// validate options
				
				if (input == null)
				{
					// Options without any input file are an error, even when no output is given
					// either.
					System.Console.WriteLine("No specified input.");
					System.Environment.Exit(1);
				}
			}
			else
			{
				// Running with no arguments prints the usage text and still exits with code 1.
				WriteInfo();
				System.Environment.Exit(1);
			}
			
			// open inputs and outputs
			
			TextReader reader = null;
			TextWriter writer = null;
			
			try
			{
				// The reader is opened before the writer. If the output file cannot be created,
				// the finally block still closes the input file.
				reader = GetInputReader(input);
				writer = GetOutputWriter(output);
				
				// generate result
				
				Generate(reader, writer, pars);
			}
			catch (SyntacticException ex)
			{
				SyntacticLocation loc = ex.Location;
				// Parse errors are reported as "name(line, character): message" so they point at
				// the source position. For stdin the name is "Input".
				System.Console.WriteLine("{0}({1}, {2}): {3}", GetInputName(input), loc.Line, loc.Character, ex.Message);
				
				System.Environment.Exit(1);
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(ex.Message);
				System.Environment.Exit(1);
			}
			finally
			{
				// Console.In and Console.Out belong to the process and are left open. Only streams
				// this program opened are closed, and closing the file writer flushes its buffered
				// output to disk.
				if (reader != null && reader != System.Console.In)
					reader.Close();
				
				if (writer != null && writer != System.Console.Out)
					writer.Close();
			}
		}
		
		/// <summary>
		/// Reads the output type from specified command line argument.
		/// </summary>
		private static OutputType ReadOutputType(string arg)
		{
			switch (arg)
			{
				case "/out:graph":
					return OutputType.Graph;
				
				case "/out:source":
					return OutputType.Source;
				
				case "/out:lib":
					return OutputType.Library;

				case "/out:csv":
					return OutputType.CSV;
				
				default:
					return OutputType.None;
			}
		}
		
		/// <summary>
		/// Reads the method type from specified command line argument.
		/// </summary>
		private static MethodType ReadMethodType(string arg)
		{
			switch (arg)
			{
				case "/method:euler":
					return MethodType.Euler;
				
				case "/method:rk2":
					return MethodType.RungeKutta2;

				case "/method:rk4":
					return MethodType.RungeKutta4;
				
				default:
					return MethodType.None;
			}
		}
		
		/// <summary>
		/// Reads the randomness type from specified command line argument.
		/// </summary>
		private static RandomnessType ReadRandomnessType(string arg)
		{
			switch (arg)
			{
				case "/rand:simple":
					return RandomnessType.Simple;
				
				case "/rand:strong":
					return RandomnessType.Strong;

				default:
					return RandomnessType.None;
			}
		}
		
		/// <summary>
		/// Returns the input name.
		/// </summary>
		private static string GetInputName(string input)
		{
			// A relative path is expanded against the current directory so the error message shows
			// the full location.
			return input == "-" ? "Input" : Path.GetFullPath(input);
		}
		
		/// <summary>
		/// Returns the text reader by specified input.
		/// </summary>
		private static TextReader GetInputReader(string input)
		{
			return (input == "-") ? System.Console.In : new StreamReader(input);
		}
		
		/// <summary>
		/// Returns the text writer by specified output.
		/// </summary>
		private static TextWriter GetOutputWriter(string output)
		{
			// A null output sends results to stdout. A file target is overwritten rather than
			// appended, and UTF8Encoding(true) writes a byte order mark at its start.
			return output == null ? System.Console.Out : new StreamWriter(output, false, new UTF8Encoding(true));
		}
		
		/// <summary>
		/// Generates the result using the specified reader, writer and options.
		/// </summary>
		private static void Generate(TextReader reader, TextWriter writer, Parameters pars)
		{
			switch (pars.OutputType)
			{
				case OutputType.Graph:
					GenerateGraph(reader, writer);
					break;

				case OutputType.Source:
					GenerateSource(reader, writer);
					break;

				case OutputType.Library:
					GenerateLibrary(reader, writer);
					break;

				case OutputType.CSV:
					GenerateCSV(reader, writer, pars);
					break;

				default:
					// OutputType.None is rejected while reading options, so reaching this branch
					// means an enum value has no case here.
					throw new InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Generates the graph description using the specified input and output.
		/// </summary>
		private static void GenerateGraph(TextReader reader, TextWriter writer)
		{
			// compile the syntax tree to computational graph
			
			CompSystem compSystem = SystemCompiler.CompileSystem(reader.ReadToEnd(), true);
			
			// describe the big axioms of this system
			
			CompSystemDescriptor.DescribeUnits(compSystem, writer);
			
			// A separator line divides the unit description from the trace.
			writer.WriteLine("------------------------------");
			writer.WriteLine();
			
			// describe the model as a trace
			
			CompSystemDescriptor.DescribeTrace(compSystem.Domain, writer);
		}
		
		/// <summary>
		/// Generates the C# source of the calculation procedure using the specified input and output.
		/// </summary>
		private static void GenerateSource(TextReader reader, TextWriter writer)
		{
			// compile the syntax tree to computational graph
			
			CompSystem compSystem = SystemCompiler.CompileSystem(reader.ReadToEnd(), true);
			
			// verify the computational graph
			
			Verify(compSystem.Domain);
			
			// generate the source code
			
			CodeCompileUnit compileUnit = CompGenerator.Generate(compSystem.Domain);
			
			// The CodeDOM tree is language-neutral, and this provider renders it as C# text.
			CodeDomProvider provider = new CSharpCodeProvider();
			
			provider.GenerateCodeFromCompileUnit(compileUnit, writer, new CodeGeneratorOptions());
		}
		
		/// <summary>
		/// Generates the C# library of integrating procedures using the specified input and output.
		/// </summary>
		private static void GenerateLibrary(TextReader reader, TextWriter writer)
		{
			throw new NotSupportedException("Not implemented yet.");
		}
		
		/// <summary>
		/// Generates the CSV file using the specified input and output.
		/// </summary>
		private static void GenerateCSV(TextReader reader, TextWriter writer, Parameters pars)
		{
			// compile the syntax tree to computational graph
			
			CompSystem compSystem = SystemCompiler.CompileSystem(reader.ReadToEnd(), true);
			
			// verify the computational graph
			
			Verify(compSystem.Domain);
			
			// obtain the simulation model
			
			SimulationModel model = CompResolver.Resolve(compSystem.Domain);
			
			// prepare the simulation context
			
			SimulationContext context = new SimulationContext();
			
			// MethodType and RandomnessType are never None at this point because parsing rejects
			// None. The throwing defaults in GetMethod and GetRandomness therefore only guard
			// against new enum members.
			context.Method = GetMethod(pars.MethodType);
			context.Randomness = GetRandomness(pars.RandomnessType);
			
			// execute the simulation
			
			WritingIterator.Iterate(model.Simulate(context), writer);
		}
		
		/// <summary>
		/// Return the simulation method using the method type.
		/// </summary>
		private static SimulationMethod GetMethod(MethodType type)
		{
			switch (type)
			{
				case MethodType.Euler:
					return SimulationMethod.Euler;
				
				case MethodType.RungeKutta2:
					return SimulationMethod.RungeKutta2;

				case MethodType.RungeKutta4:
					return SimulationMethod.RungeKutta4;
				
				default:
					throw new InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Return the simulation randomness using the randomness type.
		/// </summary>
		private static SimulationRandomness GetRandomness(RandomnessType type)
		{
			switch (type)
			{
				case RandomnessType.Simple:
					return SimulationRandomness.Simple;
				
				case RandomnessType.Strong:
					return SimulationRandomness.Strong;

				default:
					throw new InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Verifies the computational graph prior to generating the source code.
		/// </summary>
		private static void Verify(CompDomain domain)
		{
			// Source and CSV output both require every unit to be resolved. The graph output skips
			// this check so that unresolved models can still be inspected.
			if (!domain.IsResolved)
			{
				// raise the exception for the first unit
				
				foreach (CompUnit unit in domain.UnresolvedUnits)
				{
					// Only the first unresolved unit with a nonzero Counter is reported by name.
					// Units whose Counter is zero are skipped, and if every unit is skipped the
					// generic exception below is raised.
					if (unit.Counter != 0)
					{
						throw new InvalidUnitException(unit, "Variable " + unit.GetFullName() + " cannot be resolved");
					}
				}
				
				// raise the standard exception
				
				throw new InvalidOperationException("The model cannot be integrated...");
			}
		}
		
		#endregion
		
		#region Private Section
		
		/// <summary>
		/// Writes an information about the program to stdout.
		/// </summary>
		private static void WriteInfo()
		{
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(typeof(CompilerProgram));
			System.Reflection.AssemblyName assemblyName = assembly.GetName(); 
			
			// The version shown is read from the assembly metadata at run time.
			System.Console.WriteLine("MapSim Simulation Compiler v" + assemblyName.Version); 
			System.Console.WriteLine("Author: Jordan Miles");
			System.Console.WriteLine();
			System.Console.WriteLine("Usage: MapSimC [options] <input> <output>");
			System.Console.WriteLine("           (to generate the output file by the specified input model)");
			System.Console.WriteLine("   or  MapSimC [options] <input>");
			System.Console.WriteLine("           (to write the output in stdout by the specified input model)");
			System.Console.WriteLine("   or  MapSimC [options] - <output>");
			System.Console.WriteLine("           (to generate the output file by the model from stdin)");
			System.Console.WriteLine("   or  MapSimC [options] -");
			System.Console.WriteLine("           (to write the output in stdout by the model from stdin)");
			System.Console.WriteLine();
			System.Console.WriteLine("where options include:");
			System.Console.WriteLine();
			System.Console.WriteLine("    /out:graph    to generate a description of the computational graph");
			System.Console.WriteLine("    /out:source   to generate the C# code that integrates the input model");
			System.Console.WriteLine("    /out:csv      to generate the results of simulation as CSV (default)");
			System.Console.WriteLine();
			System.Console.WriteLine("    /method:euler   to use Euler's method");
			System.Console.WriteLine("    /method:rk2     to use the 2-nd order Runge-Kutta method");
			System.Console.WriteLine("    /method:rk4     to use the 4-th order Runge-Kutta method (default)");
			System.Console.WriteLine();
			System.Console.WriteLine("    /rand:simple  to use simple but fast random functions (default)");
			System.Console.WriteLine("    /rand:strong  to use strong but slow random functions");
			System.Console.WriteLine();
			// Output types other than CSV read the model only, so the method and randomness
			// settings have no effect on them.
			System.Console.WriteLine("Options /method and /rand make sense only together with option /out:csv.");
		}
		
		/// <summary>
		/// Defines the output type.
		/// </summary>
		enum OutputType
		{
			/// <summary>Nothing.</summary>
			None,
			
			/// <summary>Graph description.</summary>
			Graph,

			/// <summary>C# source code.</summary>
			Source,

			/// <summary>C# library.</summary>
			Library,

			/// <summary>Spreadsheet.</summary>
			CSV
		}
		
		/// <summary>
		/// Defines the method type.
		/// </summary>
		enum MethodType
		{
			/// <summary>Nothing.</summary>
			None,

			/// <summary>Euler's method.</summary>
			Euler,

			/// <summary>Runge-Kutta 2-nd order method.</summary>
			RungeKutta2,

			/// <summary>Runge-Kutta 4-th order method.</summary>
			RungeKutta4
		}
		
		/// <summary>
		/// Defines the randomness type.
		/// </summary>
		enum RandomnessType
		{
			/// <summary>Nothing.</summary>
			None,

			/// <summary>A simple randomness.</summary>
			Simple,
			
			/// <summary>A strong randomness</summary>
			Strong
		}
		
		/// <summary>
		/// Defines the identifying parameters of this program.
		/// </summary>
		class Parameters
		{
			/// <summary>
			/// Gets or sets a type of the output.
			/// </summary>
			public OutputType OutputType = OutputType.CSV;
			
			/// <summary>
			/// Gets or sets a method type.
			/// </summary>
			public MethodType MethodType = MethodType.RungeKutta4;
			
			/// <summary>
			/// Gets or sets a type of the randomness,
			/// </summary>
			public RandomnessType RandomnessType = RandomnessType.Simple;
		}
		
		#endregion
	}
}
