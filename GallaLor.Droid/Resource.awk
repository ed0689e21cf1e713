# Turns aapt's R.txt ("int <type> <name> <value>") into the Resource class.
BEGIN { print "// Made by the build from aapt's R.txt.\nnamespace GallaLor.Droid\n{\n\tpublic partial class Resource\n\t{" }
$1 == "int" {
	if ($2 != type) {
		if (type != "") print "\t\t}"
		type = $2
		print "\t\tpublic static class " toupper(substr(type, 1, 1)) substr(type, 2) "\n\t\t{"
	}
	print "\t\t\tpublic const int " $3 " = " $4 ";"
}
END { if (type != "") print "\t\t}"; print "\t}\n}" }
